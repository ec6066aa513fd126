using System;
using CALBETEC.Mercury.Common;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Example
{
	/// <summary>
	/// Runs a few of the library's classes the way the shop's programs call them and prints what
	/// they compute.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			Console.WriteLine("Round 2.345 (FourFiveSplit): " + CALBETECMath.Round(RoundingType.FourFiveSplit, 2.345M));
			Console.WriteLine("100 USD at 1.35 CAD/USD: " + CALBETECMath.ConvertCurrencyAmount(100M, false, 1.35M));
			Console.WriteLine("Phone 3125551234: " + new Phone().FormatPhoneNumber("3125551234"));
			Console.WriteLine("Card 4111111111111111: " + CreditCardUtil.GetCardTypeFromNumber("4111111111111111")
				+ ", " + CreditCardUtil.XOutCardNumber("4111111111111111"));
			Console.WriteLine("Error 9999: " + MercuryException.GetErrorDescription(MercuryErrorCode.DatabaseError));
			Console.WriteLine("Command timeout: " + new GeneralSystemConfiguration().DataAccessCommandTimeout + " s");

			// Through the SQL Server stand-in (bash stubs/services.sh start).
			Console.WriteLine("Next order counter: " + DataAccess.GetNextCounter("EXAMPLE_ORDER"));
			GeneralInfo.Instance.Load();
			foreach (Store store in GeneralInfo.Instance.Stores)
				Console.WriteLine("Store " + store.ID + ": wire service " + store.WireService.Name);
			foreach (WireService service in GeneralInfo.Instance.WireServices)
				Console.WriteLine("Wire service " + service.ID + ": " + service.Abbreviation + " " + service.Name
					+ ", exchange rate " + service.ExchangeRate);
		}
	}
}
