/*
 * Unit tests for the library's helper classes. They cover bit operations, bar code and credit card
 * parsing, and XML attribute reading and data set output. They also cover hashing, symmetric
 * encryption, rounding, currency conversion, address, phone and email parsing, currying, instance
 * caching, and counters written from several threads. Most cases are theories whose inline data
 * spells out each input and expected result.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using CALBETEC.Mercury.Common;
using CALBETEC.Mercury.Common.CryptoLibrary;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	public class HelperTests
	{
		[Fact]
		public void BitWiseSetsTestsClearsAndFlipsOneBasedBits()
		{
			// Bits are numbered from 1: 5 is binary 101, so bit 3 (value 4) is set and bit 2
			// (value 2) is not.
			Assert.True(BitWise.IsSet(5, 3));
			Assert.False(BitWise.IsSet(5, 2));
			// Set(1, 3) = 1 | 4 = 5; Unset(7, 2) clears value 2, leaving 5; Flip(5, 1) toggles
			// value 1, giving 4.
			Assert.Equal(5, BitWise.Set(1, 3));
			Assert.Equal(5, BitWise.Unset(7, 2));
			Assert.Equal(4, BitWise.Flip(5, 1));
			// Bit 26 is 1 << 25, so clearing it leaves only 1 << 30, which checks that high bits
			// work.
			Assert.Equal(1 << 30, BitWise.Unset((1 << 30) | (1 << 25), 26));
		}

		/// <summary>
		/// Known prefixes OR, EM, DL, DS and CA give their type, and the value is the rest with
		/// leading zeros removed. A code of zeros with no prefix counts as OR. A prefix followed by
		/// non-digits, an unknown prefix or a bare prefix gives UN, with the whole code as the
		/// value.
		/// </summary>
		[Theory]
		[InlineData("OR000123/01", "OR", "123/01")]
		[InlineData("0000456/02", "OR", "456/02")]
		[InlineData("EM0042", "EM", "42")]
		[InlineData("DL0007", "DL", "7")]
		[InlineData("DS0010", "DS", "10")]
		[InlineData("CA12345", "CA", "12345")]
		[InlineData("EMabc", "UN", "EMabc")]
		[InlineData("XX99", "UN", "XX99")]
		[InlineData("OR", "UN", "OR")]
		public void BarCodeScannerClassifiesEachType(string barCode, string type, string value)
		{
			BarCodeScanner scanner = new BarCodeScanner(barCode);
			Assert.Equal(type, scanner.GetBarCodeType());
			Assert.Equal(value, scanner.GetBarCodeValue());
		}

		[Fact]
		public void BarCodeScannerWritesXmlAndTypesHaveNames()
		{
			XmlDocument doc = new XmlDocument();
			// ToXmlString puts the type and the value on the root element as attributes.
			doc.LoadXml(new BarCodeScanner("EM0042").ToXmlString());
			Assert.Equal("EM", doc.DocumentElement.GetAttribute("BAR_CODE_TYPE"));
			Assert.Equal("42", doc.DocumentElement.GetAttribute("BAR_CODE_VALUE"));
			Assert.Equal("Customer Account", BarCodeType.GetBarCodeTypeName(BarCodeType.CustomerAccountBarCodeType));
			// An unknown type code gets the name "Unknown" instead of raising an error.
			Assert.Equal("Unknown", BarCodeType.GetBarCodeTypeName("ZZ"));
		}

		[Fact]
		public void CreditCardUtilTypesChecksAndMasksNumbers()
		{
			Assert.Equal(CreditCardType.Amex, CreditCardUtil.GetCardTypeFromString("AE"));
			Assert.Equal(CreditCardType.Invalid, CreditCardUtil.GetCardTypeFromString("ZZ"));
			// The type comes from the number's leading digits: 5500... is MasterCard and 378... is
			// Amex.
			Assert.Equal(CreditCardType.MasterCard, CreditCardUtil.GetCardTypeFromNumber("5500000000000004"));
			Assert.Equal(CreditCardType.Amex, CreditCardUtil.GetCardTypeFromNumber("378282246310005"));
			// Mod10Check returns the card type when the Luhn checksum holds; changing the last
			// digit makes it fail.
			Assert.Equal(CreditCardType.Visa, CreditCardUtil.Mod10Check("4111111111111111"));
			// Failures throw Exception, and the message must not echo the card number.
			Assert.DoesNotContain("4111111111111112", Assert.Throws<Exception>(() => CreditCardUtil.Mod10Check("4111111111111112")).Message);
			Assert.DoesNotContain("9111111111111111", Assert.Throws<Exception>(() => CreditCardUtil.GetCardTypeFromNumber("9111111111111111")).Message);
			// All but the last four digits are replaced with X.
			Assert.Equal("XXXXXXXXXXXX1111", CreditCardUtil.XOutCardNumber("4111111111111111"));
		}

		[Fact]
		public void ClientUtilReadsAttributesWithDefaultsAndMinimums()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<x count=\"5\" name=\"shop\"/>");
			XmlAttributeCollection attributes = doc.DocumentElement.Attributes;
			// The overload with a default returns that default for a missing attribute; the
			// overload without one returns null.
			Assert.Equal(5, ClientUtil.GetAttributeValue<int>("count", 1, attributes));
			Assert.Equal(7, ClientUtil.GetAttributeValue<int>("missing", 7, attributes));
			Assert.Null(ClientUtil.GetAttributeValue<int>("missing", attributes));
			// count is 5, so a bound of 5 passes and a bound of 6 throws.
			Assert.Equal(5, ClientUtil.GetAttributeValue<int>("count", 1, 5, attributes));
			Assert.Throws<Exception>(() => ClientUtil.GetAttributeValue<int>("count", 1, 6, attributes));
			Assert.Throws<Exception>(() => ClientUtil.GetRequiredAttributeValue<string>("missing", attributes));
		}

		[Fact]
		public void ClientUtilWritesDataSetsAsAttributesOrElements()
		{
			DataSet ds = new DataSet("Shop");
			DataTable table = ds.Tables.Add("Item");
			table.Columns.Add("Code", typeof(string));
			table.Rows.Add("ROSE");
			// ConvertDataSetToXml writes columns as attributes of each row element;
			// ConvertDataSetToXmlTree writes them as child elements.
			Assert.Contains("<Item Code=\"ROSE\" />", ClientUtil.ConvertDataSetToXml(ds));
			Assert.Contains("<Code>ROSE</Code>", ClientUtil.ConvertDataSetToXmlTree(ds));
		}

		[Fact]
		public void CryptoHashesEachTypeAndSaltsWithAtLeast16Bytes()
		{
			// Every HashType must give the same bytes for a string and for a UTF-8 stream of it,
			// and different bytes for different input.
			Assert.True(CryptoTools.GenerateRandomSalt().Length >= 16);
			foreach (HashType type in Enum.GetValues(typeof(HashType)))
			{
				byte[] hash = CryptoHash.ComputeHash(type, "roses");
				Assert.Equal(hash, CryptoHash.ComputeHash(type, new MemoryStream(Encoding.UTF8.GetBytes("roses"))));
				Assert.NotEqual(hash, CryptoHash.ComputeHash(type, "tulips"));
			}
		}

		[Fact]
		public void CryptoSymmetricRoundTripsTextStreamAndFileForEachType()
		{
			string folder = TestFiles.NewFolder();
			// Each SymmetricType must round-trip through the byte-array, stream and file overloads
			// with the same key and IV strings. The file overloads return true and write to the
			// given output paths.
			foreach (SymmetricType type in Enum.GetValues(typeof(SymmetricType)))
			{
				// The ciphertext must differ from the plain UTF-8 bytes.
				byte[] cipher = CryptoSymmetric.Encrypt("Deliver at noon", type, "shop key", "shop iv");
				Assert.NotEqual(Encoding.UTF8.GetBytes("Deliver at noon"), cipher);
				Assert.Equal("Deliver at noon", Encoding.UTF8.GetString(CryptoSymmetric.Decrypt(cipher, type, "shop key", "shop iv")));

				MemoryStream encrypted = new MemoryStream();
				CryptoSymmetric.Encrypt(new MemoryStream(Encoding.UTF8.GetBytes("stream text")), encrypted, type, "shop key", "shop iv");
				MemoryStream decrypted = new MemoryStream();
				// The encrypted bytes are copied into a new MemoryStream, so decryption reads from
				// position zero.
				CryptoSymmetric.Decrypt(new MemoryStream(encrypted.ToArray()), decrypted, type, "shop key", "shop iv");
				Assert.Equal("stream text", Encoding.UTF8.GetString(decrypted.ToArray()));

				string plain = Path.Combine(folder, type + ".txt");
				File.WriteAllText(plain, "file text");
				Assert.True(CryptoSymmetric.Encrypt(plain, plain + ".enc", type, "shop key", "shop iv"));
				Assert.True(CryptoSymmetric.Decrypt(plain + ".enc", plain + ".dec", type, "shop key", "shop iv"));
				Assert.Equal("file text", File.ReadAllText(plain + ".dec"));
			}
		}

		/// <summary>
		/// Attribute arguments cannot be decimal, so the cases are doubles cast to decimal.
		/// FourFiveSplit rounds a final 5 away from zero. FiveSixSplit rounds 2.345 down and -2.346
		/// to -2.35. Up rounds away from zero on any remainder, and Truncate drops the third
		/// decimal.
		/// </summary>
		[Theory]
		[InlineData(RoundingType.FourFiveSplit, 2.345, 2.35)]
		[InlineData(RoundingType.FourFiveSplit, -2.345, -2.35)]
		[InlineData(RoundingType.FiveSixSplit, 2.345, 2.34)]
		[InlineData(RoundingType.FiveSixSplit, -2.346, -2.35)]
		[InlineData(RoundingType.Up, 2.341, 2.35)]
		[InlineData(RoundingType.Up, -2.341, -2.35)]
		[InlineData(RoundingType.Truncate, 2.344, 2.34)]
		[InlineData(RoundingType.Truncate, 2.347, 2.34)]
		public void RoundFollowsEachRoundingType(RoundingType type, double amount, double expected)
		{
			Assert.Equal((decimal)expected, CALBETECMath.Round(type, (decimal)amount));
		}

		[Fact]
		public void ConvertCurrencyAmountGoesBothWaysAndSurvivesAZeroRate()
		{
			// Without inversion the amount is multiplied: 100 × 1.35 = 135.00. With inversion it
			// is divided: 100 / 1.35 = 74.07 to two places. A zero rate with inversion returns 0
			// instead of throwing.
			Assert.Equal(135.00M, CALBETECMath.ConvertCurrencyAmount(100M, false, 1.35M));
			Assert.Equal(74.07M, CALBETECMath.ConvertCurrencyAmount(100M, true, 1.35M));
			Assert.Equal(0M, CALBETECMath.ConvertCurrencyAmount(100M, true, 0M));
		}

		/// <summary>
		/// City and state come before a US ZIP, a ZIP+4 or a Canadian postal code with or without
		/// its space. With no code the zip is empty, and a single word fills nothing.
		/// </summary>
		[Theory]
		[InlineData("Springfield, IL 62704", "Springfield", "IL", "62704")]
		[InlineData("Springfield, IL 62704-1234", "Springfield", "IL", "62704-1234")]
		[InlineData("Toronto, ON M5V 2T6", "Toronto", "ON", "M5V 2T6")]
		[InlineData("Toronto, ON M5V2T6", "Toronto", "ON", "M5V2T6")]
		[InlineData("Dallas TX", "Dallas", "TX", "")]
		[InlineData("Springfield", "", "", "")]
		public void ParseCityStateZipSplitsByPostalCodeRules(string unparsed, string city, string state, string zip)
		{
			string cityName = null, stateName = null, zipCode = null;
			new Address().ParseCityStateZip(unparsed, ref cityName, ref stateName, ref zipCode);
			Assert.Equal(city, cityName);
			Assert.Equal(state, stateName);
			Assert.Equal(zip, zipCode);
		}

		/// <summary>
		/// Seven digits get a dash, ten get an area code in parentheses, and eleven starting with 1
		/// get a "1-" prefix. Eleven digits starting with anything else, and input containing a
		/// dash, come back unchanged.
		/// </summary>
		[Theory]
		[InlineData("5551234", "555-1234")]
		[InlineData("3125551234", "(312)555-1234")]
		[InlineData("13125551234", "1-(312)555-1234")]
		[InlineData("23125551234", "23125551234")]
		[InlineData("555-12", "555-12")]
		public void FormatPhoneNumberFormatsByLength(string input, string expected)
		{
			Assert.Equal(expected, new Phone().FormatPhoneNumber(input));
		}

		/// <summary>
		/// The address needs one @, a non-empty local part without spaces and a dotted domain; an
		/// empty string is invalid.
		/// </summary>
		[Theory]
		[InlineData("orders@shop.com", true)]
		[InlineData("first.last+tag@mail.shop.com", true)]
		[InlineData("orders@shop", false)]
		[InlineData("orders@@shop.com", false)]
		[InlineData("@shop.com", false)]
		[InlineData("or ders@shop.com", false)]
		[InlineData("", false)]
		public void EmailValidateMeChecksTheAddressShape(string email, bool valid)
		{
			Assert.Equal(valid, Email.ValidateMe(email));
		}

		[Fact]
		public void CanadianProvincesKnowCanadaAndQuebec()
		{
			CanadianProvinceCollection provinces = new CanadianProvinceCollection();
			Assert.True(provinces.IsCanadian("ON"));
			Assert.False(provinces.IsCanadian("IL"));
			Assert.True(provinces.IsQuebec("QC"));
			Assert.False(provinces.IsQuebec("ON"));
			// FindProvince returns null for a code that is not a province.
			Assert.Null(provinces.FindProvince("IL"));
		}

		[Fact]
		public void CurryCapturesArgumentsForLaterCalls()
		{
			Func<string, string, int> repeat = (text, times) => string.Concat(System.Linq.Enumerable.Repeat(text, times));
			// Curry binds all the arguments now and returns a parameterless function that calls
			// the original later: "ab" three times gives "ababab", and 1+2+3+4 gives 10.
			Func<string> curried = repeat.Curry("ab", 3);
			Assert.Equal("ababab", curried());
			Func<int, int, int, int, int> sum = (a, b, c, d) => a + b + c + d;
			Assert.Equal(10, sum.Curry(1, 2, 3, 4)());
		}

		[Fact]
		public void ObjectInstanceManagerCreatesAndCachesInstances()
		{
			ObjectInstanceManager manager = new ObjectInstanceManager(new Log(typeof(HelperTests)));
			string path = typeof(Address).Assembly.Location;
			// GetInstance loads the type by assembly path and full name. A second request returns
			// the same cached object, and an unknown type gives null.
			object first = manager.GetInstance(path, "CALBETEC.Mercury.Common.Address");
			Assert.IsType<Address>(first);
			Assert.Same(first, manager.GetInstance(path, "CALBETEC.Mercury.Common.Address"));
			Assert.Null(manager.GetInstance(path, "CALBETEC.Mercury.Common.NoSuchType"));
		}

		[Fact]
		public void ProtocolStatusCountersHoldValuesSetFromSeveralThreads()
		{
			MNAPIProtocolStatus status = new MNAPIProtocolStatus();
			// Three threads each write their own counter with rising values; after Join each
			// counter holds its last write: 500, 400 and 300.
			Thread[] threads =
			{
				new Thread(() => { for (int i = 1; i <= 500; i++) status.MNAPISent = i; }),
				new Thread(() => { for (int i = 1; i <= 400; i++) status.MNAPIReceived = i; }),
				new Thread(() => { for (int i = 1; i <= 300; i++) status.MNAPIInConfirmed = i; }),
			};
			foreach (Thread t in threads) t.Start();
			foreach (Thread t in threads) t.Join();
			Assert.Equal(500, status.MNAPISent);
			// The received count is read through the _mnapiReceived field of MNAPIStats, so the
			// property setter must store its value there.
			Assert.Equal(400, status.MNAPIStats._mnapiReceived);
			Assert.Equal(300, status.MNAPIInConfirmed);
		}
	}
}
