/*
 * Checks whether a named module is licensed in the store database, and derives a registration code
 * from a module name, a value and a shop code. GenerateSecurityCode seeds the C runtime generator
 * from the shop code and value, then turns each character of a built string into two hex digits,
 * so the same inputs give the same code.
 */
using System;
using System.Data;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common
{
	public class Registration : MercuryDataComponentBase
	{
		public const string BILLING_PACKAGE = "Billing";
		public const string CREDIT_CARD_PACKAGE = "Credit Card";
		public const string ORDER_ENTRY_PACKAGE = "Order Entry";
		public const string AFS_DIRECTORY_PACKAGE = "AFS Dir";
		public const string TEL_DIRECTORY_PACKAGE = "TEL Dir";
		public const string CALBETEC_DIRECTORY_PACKAGE = "CALBETEC Dir";
		public const string VNS_DIRECTORY_PACKAGE = "VNS Dir";
		public const string GL_EXPORT_PACKAGE = "GL Export";
		public const string POS_PACKAGE = "POS";
		public const string DIRECT_PACKAGE = "Direct";
		public const string SBE_PACKAGE = "SBE";
		public const string CUSTOMER_DB_PACKAGE = "Customer DB";
		public const string WIRE_RECONCILIATION_PACKAGE = "Wire Reconciliation";
		public const string REPORTS_PACKAGE = "Reports";
		public const string FAX_AND_EMAIL_PACKAGE = "Fax and Email";
		public const string TICKET_SEARCH_PACKAGE = "Ticket Search";
		public const string WIRELESS_DELIVERY_CONFIRMATION_PACKAGE = "Wireless Delivery Confirmation";
		public const string ADDRESS_VERIFICATION_PACKAGE = "Address Verification";
		public const string STANDARD_DELIVERY_PACKAGE = "Standard Delivery";
		public const string ADVANCED_DELIVERY_PACKAGE = "Advanced Delivery";
		public const string GPS_PACKAGE = "GPS";
		public const string MARKETING_PACKAGE = "Marketing";
		public const string WEB_ORDERS_PACKAGE = "Web Orders";
		public const string ACCOUNTING_PACKAGE = "Accounting";
		public const string DEBIT_CARD_PACKAGE = "Debit Card";
		public const string POOL_TICKET_PACKAGE = "Pool Ticket";
		public const string AUTO_PROCESS_PACKAGE = "Automatic Order Processing";
		public const string GPS_DEVICE_PACKAGE = "GPS Device";
		public const string GIFT_CARD_PACKAGE = "Gift Card";
		public const string TEXT_MESSAGING = "Text Messaging";
		public const string ONLINE_BACKUP = "Online Backup";

		/// <summary>
		/// The C runtime generator has one process-wide state, so any rand call made elsewhere
		/// between srand and the loop would change the output.
		/// </summary>
		[DllImport("msvcrt.dll", EntryPoint = "srand", CallingConvention = CallingConvention.Cdecl)]
		public static extern int srand(int seed);

        [DllImport("msvcrt.dll", EntryPoint = "rand", CallingConvention = CallingConvention.Cdecl)]
		public static extern int rand();

		public Registration() : base(Database.Store)
		{
		}

		public bool IsLicensed(string packageName)
		{
			bool licensed = false;
			DataSet dsLicenseList = DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "GetLicenseList");
			// Doubling single quotes keeps the name inside the filter's string literal; a null
			// name becomes an empty one.
			string query = "MODULE_NAME='" + (packageName ?? String.Empty).Replace("'", "''") + "'";
			DataRow[] rows = dsLicenseList.Tables[0].Select(query);
			if (rows.Length > 0)
			{
				DataRow row = rows[0];
				// Only the first matching row counts: OPTION_VALUE must parse as a base-10 integer
				// above zero and REG_KEY must be non-empty.
				if (Convert.ToInt32(row["OPTION_VALUE"].ToString(),10) > 0 && row["REG_KEY"].ToString().Length > 0)
				{
					licensed = true;
				}
			}
			return licensed;
		}

		public static string GenerateSecurityCode(string moduleName, long value, string shopCode)
		{
			StringBuilder regCode = new StringBuilder("");
			string toLicense = String.Empty;
			int intRegKey = 0;
			short intRegKeyLocation = 0;
			short regKeyLocation = 0;

			// Example: value 5 and module "POS" give "CALBETEC5POS5CALBETEC"; spaces in a module
			// name become the shop code's second character.
			toLicense = string.Format("CALBETEC{0:d}{1}{0:d}CALBETEC", value, moduleName).Replace(' ', shopCode[1]);
			// Multiplication and % bind before +, so the seed is the four characters starting six
			// from the end plus (first two characters times value) mod 32767; e.g. shop code
			// "12345678" with value 5 gives 3456 + 60 = 3516.
			intRegKey = Convert.ToInt32(shopCode.Substring(shopCode.Length - 6, 4)) + Convert.ToInt32(shopCode.Substring(0, 2)) * (int)value % 32767;
			srand(intRegKey);

			for (intRegKeyLocation = 0, regKeyLocation = 3; intRegKeyLocation < toLicense.Length; intRegKeyLocation++)
			{
				char licChar = toLicense[intRegKeyLocation];
				char regKeyChar = shopCode[regKeyLocation];
                // Character code times the next rand value, reduced mod 255, written as two
                // lowercase hex digits after any negative result is made positive.
                short licCode = (short)(licChar * rand() % (255));
				if (licCode < 0)
				{
					licCode *= -1;
				}
				regCode.Append(licCode.ToString("x2"));
				// A dash follows indices 4, 8, 12 and so on, so the first group holds ten hex
				// digits and later groups eight.
				if (intRegKeyLocation % 4 == 0 && intRegKeyLocation != 0)
				{
					regCode.Append("-");
				}
				regKeyLocation++;
				if (regKeyLocation >= shopCode.Length)
				{
					regKeyLocation = 0;
				}
			}
			// The built string has at least 18 characters, so the 28-character cut keeps exactly
			// ten digits, dash, eight, dash, eight.
			return (regCode.ToString().PadRight(28).Substring(0, 28).Trim());
		}
	}
}
