/*
 * Integration tests read the seeded reference data through GeneralInfo, CommonDataAccess,
 * ConfigSettingDataAccess and Registration. GeneralInfoTests reloads the shared GeneralInfo
 * instance before each test. It then checks collection counts, lookups by ID, code, name and
 * category, order type classification, florist code splitting and currency indicators.
 * CommonDataAccessTests checks the raw load methods, a settings update, state and abbreviation
 * lookups, and batch group numbering.
 */
using System;
using System.Data;
using System.Linq;
using CALBETEC.Mercury.Common;
using CALBETEC.Mercury.Common.Data;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	/// <summary>Runs on the reference rows that src/Database/Store.sql gives a new shop.</summary>
	public class GeneralInfoTests
	{
		/// <summary>
		/// One shared instance serves all tests; xUnit creates a new test object per test, so the
		/// constructor reloads it each time.
		/// </summary>
		private static readonly GeneralInfo Info = GeneralInfo.Instance;

		public GeneralInfoTests()
		{
			Info.Load();
		}

		[Fact]
		public void LoadBuildsEveryCollection()
		{
			Assert.Equal(2, Info.TaxCodes.Count);
			Assert.Equal(2, Info.Stores.Count);
			Assert.Equal(4, Info.DeliveryZones.Count);
			Assert.Equal(7, Info.WireServices.Count);
			Assert.Equal(15, Info.CanadianProvinces.Count);
			Assert.Equal(2, Info.WireCodes.Count);
			Assert.NotNull(Info.SysProducts);
			Assert.NotNull(Info.CurrencySettings);
			Assert.Equal("FAH0001", Info.DefaultWireCodes.DefaultFAH);
			Assert.Equal("Quick Sale Flowers", Info.QuickSaleProducts.QSFlowers.Description);
		}

		[Fact]
		public void DeliveryZonesAreFoundByIdDefaultAndType()
		{
			DeliveryZoneCollection zones = Info.DeliveryZones;
			Assert.Equal("Downtown", zones.FindByID(4).Name);
			Assert.Equal(9.95M, zones.FindByID(4).DeliveryCharge);
			Assert.Equal("60601", zones.FindByID(4).PostalCode);
			Assert.Null(zones.FindByID(99));
			Assert.Equal("Wire out", zones.DefaultWireOutZone.Name);
			Assert.Equal("Pickup", zones.DefaultPickupZone.Name);
			// For WIREOUT or LOCAL, GetByZoneType returns a filtered collection; for BOTH it
			// returns the collection itself.
			Assert.Equal(new[] { 2 }, zones.GetByZoneType(LocalOrWireout.WIREOUT).Cast<DeliveryZone>().Select(z => z.ID));
			Assert.Equal(new[] { 1, 3, 4 }, zones.GetByZoneType(LocalOrWireout.LOCAL).Cast<DeliveryZone>().Select(z => z.ID));
			Assert.Same(zones, zones.GetByZoneType(LocalOrWireout.BOTH));
			Assert.Equal(1, zones.FindByID(2).TaxCode.ID);
			Assert.Equal(2, zones.FindByID(3).TaxCode.ID);
			// Zone 1 has no tax code, so its TaxCode is null rather than an empty object.
			Assert.Null(zones.FindByID(1).TaxCode);
		}

		[Fact]
		public void WireServicesStoresAndCodesLookEachOtherUp()
		{
			WireServiceCollection services = Info.WireServices;
			// The lowercase "tel" finds the service, so code lookup ignores case.
			Assert.Equal(2, services.FindByCode("tel").ID);
			Assert.Null(services.FindByCode("XYZ"));
			Assert.Equal("Dove Relay", services.FindByID(4).Name);
			Assert.Equal(7, services.FindByStoreID(2).ID);
			Assert.Null(services.FindByStoreID(99));
			Assert.Equal(0M, services.FindByID(4).ChartMultiplier);

			WirePercentCollection percents = services.FindByID(1).WirePercentCollection;
			Assert.Equal(2, percents.Count);
			Assert.Equal(7.00M, percents.FindByAmount(25M).WireServicePercent);
			// The second argument narrows the lookup: 75 with 1 gives 5.00, and 75 with 2 gives
			// nothing.
			Assert.Equal(5.00M, percents.FindByAmount(75M, 1).WireServicePercent);
			Assert.Null(percents.FindByAmount(75M, 2));
			// A service with no percent rows has a null collection, not an empty one.
			Assert.Null(services.FindByID(4).WirePercentCollection);

			WireCode code = Info.WireCodes[1];
			Assert.Equal(2, code.Store.ID);
			Assert.Equal("VNS", code.WireService.Abbreviation);
			// The store overload uses that store's rate: store 2 turns 100 into 135.00, while
			// store 1 leaves it at 100.00.
			Assert.Equal(135.00M, CALBETECMath.ConvertCurrencyAmount(100M, false, code.Store));
			Assert.Equal(100.00M, CALBETECMath.ConvertCurrencyAmount(100M, false, Info.Stores.FindByID(1)));
		}

		[Fact]
		public void QuickSaleProductsAreFoundByNameAndCategory()
		{
			QuickSaleProducts products = Info.QuickSaleProducts;
			Assert.Equal(2, products.GetProductByName("QSPLANTS").ID);
			Assert.Equal(3, products.GetProductByName("Quick Sale Gifts").ID);
			Assert.Null(products.GetProductByName("ROSES"));
			Assert.Equal("QSOTHER", products.GetProductByCategory(4).Code);
			// Category lookup takes an ID or a name in any case; an unknown ID gives null.
			Assert.Equal(1, products.GetProductByCategory("flowers").ID);
			Assert.Null(products.GetProductByCategory(9));
		}

		/// <summary>
		/// The sender prefixes FAH, FOL, EFL and WEB set the type in any case. Other senders are
		/// classed by wire service ID: 4 gives DOV, 5 gives BLM and 1 gives Incoming.
		/// </summary>
		[Theory]
		[InlineData("FAH0001", 1, OrderType.FAH)]
		[InlineData("fah000123", 1, OrderType.FAH)]
		[InlineData("FOL0001", 1, OrderType.FOL)]
		[InlineData("EFL000100", 1, OrderType.EFlorist)]
		[InlineData("WEB000100", 1, OrderType.Web)]
		[InlineData("123456AA", 4, OrderType.DOV)]
		[InlineData("123456AA", 5, OrderType.BLM)]
		[InlineData("123456AA", 1, OrderType.Incoming)]
		public void GetOrderTypeClassifiesBySenderAndService(string sender, int wireServiceID, OrderType expected)
		{
			Assert.Equal(expected, Info.GetOrderType(sender, wireServiceID));
		}

		/// <summary>
		/// An 8-character code splits 6 + 2. A 13-character code gives the first 9 plus the next 2
		/// and drops the rest. A 1-character code has no suffix.
		/// </summary>
		[Theory]
		[InlineData("900001AA", "900001", "AA")]
		[InlineData("ABCDEFGHIJKLM", "ABCDEFGHI", "JK")]
		[InlineData("A", "A", "")]
		public void SplitFloristCodeSeparatesTheSuffix(string code, string member, string suffix)
		{
			string memberCode, memberSuffix;
			Info.SplitFloristCode(code, out memberCode, out memberSuffix);
			Assert.Equal(member, memberCode);
			Assert.Equal(suffix, memberSuffix);
		}

		/// <summary>
		/// Member 900001 has no currency row and gets -1, -1, 0, 0; 910001 and 920001 differ only
		/// in the Quebec flag.
		/// </summary>
		[Theory]
		[InlineData("900001", -1, -1, 0, 0)]
		[InlineData("910001", 1, 0, -1, 0)]
		[InlineData("920001", 1, 0, -1, 1)]
		public void CanadaTaxInfoFollowsTheMembersCountryAndProvince(string member, int outOfCountry, int usCurrency, int canadian, int quebec)
		{
			short outOfCountryInd, usCurrencyInd, canadianInd, quebecInd;
			new CurrencySettings().GetCanadaTaxInfo(member, "AA", 1, out outOfCountryInd, out usCurrencyInd, out canadianInd, out quebecInd);
			Assert.Equal(new[] { outOfCountry, usCurrency, canadian, quebec }, new int[] { outOfCountryInd, usCurrencyInd, canadianInd, quebecInd });
		}
	}

	public class CommonDataAccessTests
	{
		/// <summary>
		/// A new instance is made per test, since xUnit constructs the class for each test.
		/// </summary>
		private readonly CommonDataAccess _da = new CommonDataAccess();

		[Fact]
		public void LoadsReturnTheReferenceTables()
		{
			Assert.Equal(2, _da.StoreDataLoad().Rows.Count);
			Assert.Equal(0.0825M, _da.TaxDataLoad().Rows[0]["RATE"]);
			Assert.Equal(4, _da.DeliveryZoneLoad().Rows.Count);
			Assert.Equal("900001", _da.WireCodeLoad().Rows[0]["MEMBER_NUMBER"]);
			Assert.Equal(5, _da.SysProductLoad().Rows.Count);
			Assert.Equal(4, _da.QuickSaleProductLoad().Rows.Count);
			Assert.Equal(7, _da.WireServiceLoad().Rows.Count);
			Assert.Equal(3, _da.WirePercentLoad().Rows.Count);
			// Member 910001 has a currency settings row; 900001 has none, so its table is empty.
			Assert.Equal((short)1, _da.GetCurrencySettingsForMember("910001", "AA").Rows[0]["OUT_OF_COUNTRY_IND"]);
			Assert.Empty(_da.GetCurrencySettingsForMember("900001", "AA").Rows);
			Assert.Equal("Main Street Flowers", _da.GetFloristInfo("900001AA", 1).Rows[0]["NAME"]);
		}

		[Fact]
		public void UpdateDatabaseSettingIsSeenByConfigSettingDataAccess()
		{
			// Group 3 is seeded fresh, and ConfigGroup.Email reads that group here, so the updated
			// setting is the only row seen.
			DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text, "DELETE FROM CONFIG_SETTING WHERE CONFIG_GROUP_ID = 3");
			DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text, "INSERT INTO CONFIG_SETTING VALUES (3, 'SmtpServer', 'old.example')");
			_da.UpdateDatabaseSetting(ConfigGroup.Email, "SmtpServer", "mail.example");
			ConfigDataSet settings = new ConfigSettingDataAccess().GetConfigSettings(ConfigGroup.Email);
			ConfigDataSet.CONFIG_SETTINGRow row = (ConfigDataSet.CONFIG_SETTINGRow)settings.CONFIG_SETTING.Rows[0];
			Assert.Equal("SmtpServer", row.NAME);
			Assert.Equal("mail.example", row.SETTING_VALUE);
		}

		[Fact]
		public void StatesAbbreviationsAndTextConfig()
		{
			DataTable florists = _da.GetStates(1).Tables["StateDT"];
			Assert.Equal(new[] { "IL", "ON", "QC" }, florists.Rows.Cast<DataRow>().Select(r => (string)r["STATE_CODE"]));
			Assert.Equal(4, _da.GetStates(0).Tables["StateDT"].Rows.Count);

			// "on" finds Ontario, so the lookup ignores case. An empty abbreviation raises
			// MercuryException with DatabaseError.
			Assert.Equal("Ontario", _da.GetAbbrevDetail("on").Tables["AbbreviationDT"].Rows[0]["NAME"]);
			MercuryException ex = Assert.Throws<MercuryException>(() => _da.GetAbbrevDetail(""));
			Assert.Equal((int)MercuryErrorCode.DatabaseError, ex.ErrorID);

			DataTable text = _da.GetTextMessageConfig(1).Tables["TextMessageConfigDT"];
			Assert.Equal("mainstore", text.Rows[0]["ACCOUNT_NAME"]);
			Assert.Empty(_da.GetTextMessageConfig(2).Tables["TextMessageConfigDT"].Rows);
		}

		[Fact]
		public void AddBatchGroupTakesANewBatchIdAndAddsEveryValue()
		{
			// Batch 0 asks for a new batch ID from the BATCH counter, so the next counter value is
			// one higher; each value becomes its own BATCH_GROUP row.
			int batchID = _da.AddBatchGroup(0, new[] { 11, 12, 13 });
			Assert.True(batchID > 0);
			Assert.Equal(batchID + 1, DataAccess.GetNextCounter("BATCH"));
			Assert.Equal(3, Convert.ToInt32(DataAccess.ExecuteScalar(Database.Store, CommandType.Text,
				"SELECT COUNT(*) FROM BATCH_GROUP WHERE BATCH_ID = @id", DataAccess.CreateParameter(Database.Store, "@id", batchID))));
			// Passing an existing batch ID adds to that batch and returns the same ID.
			Assert.Equal(batchID, _da.AddBatchGroup(batchID, new[] { 14 }));
			Assert.Equal(4, Convert.ToInt32(DataAccess.ExecuteScalar(Database.Store, CommandType.Text,
				"SELECT COUNT(*) FROM BATCH_GROUP WHERE BATCH_ID = @id", DataAccess.CreateParameter(Database.Store, "@id", batchID))));
			// A null value list raises MercuryException.
			Assert.Throws<MercuryException>(() => _da.AddBatchGroup(batchID, null));
		}
	}

	public class RegistrationTests
	{
		[Fact]
		public void ModulesWithoutALicenceAreNotLicensed()
		{
			Registration registration = new Registration();
			Assert.False(registration.IsLicensed(Registration.POS_PACKAGE));
			Assert.False(registration.IsLicensed("No Such Module"));
			// A null module name returns false instead of throwing.
			Assert.False(registration.IsLicensed(null));
		}
	}
}
