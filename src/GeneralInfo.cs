using System;
using System.Drawing;
using System.Windows.Forms;

namespace CALBETEC.Mercury.Common
{
    public class GeneralInfo : MercuryComponentBase
    {
        public static readonly decimal MaxTaxDifference = 0.02M;

        //
        // SALE TYPES
        //      1       CreditMemo  B  (refund)
        //      2       DebitMemo   B  (charge)
        //      3       RF  (from MFE)
        //      4       OE  
        //      5       POS
        //      6       POS  Manual Entry
        //      7       Undefined - rebate not implmented
        //      8       Payments  F  (Payments and adjustments)
        //      9       POS Payment  F
        //      10      Balance Forward  B  (Deprecated)
        //      11      Event Order  B
        //

        public const int SALE_TYPE_CREDIT_MEMO = 1;
        public const int SALE_TYPE_DEBIT_MEMO = 2;
        public const int SALE_TYP_MANUAL_TICKET = 3;
        public const int SALE_TYP_OE = 4;
        public const int SALE_TYP_POS = 5;
        public const int SALE_TYPE_POS_MANUAL_ENTRY = 6;
        public const int SALE_TYPE_PAYMENT = 8;
        public const int SALE_TYPE_POS_PAYMENT = 9;
        public const int SALE_TYPE_BAL_FORWARD = 10;
        public const int SALE_TYPE_EVENT_ORDER = 11;

        //
        // PAYMENT TYPES
        //      1        Cash
        //      2        Credit Card
        //      3        House
        //      4        Check
        //      5        Debit Card
        //      6        Write Off
        //      7        Gift Certificate
        //      8        Gift Card
        //

        public const int PAYMENT_TYP_CASH = 1;
        public const int PAYMENT_TYP_CREDIT = 2;
        public const int PAYMENT_TYP_HOUSE = 3;
        public const int PAYMENT_TYP_CHECK = 4;
        public const int PAYMENT_TYP_DEBIT = 5;
        public const int PAYMENT_TYP_WRITE_OFF = 6;
        public const int PAYMENT_TYP_GIFT_CERT = 7;
        public const int PAYMENT_TYP_GIFT_CARD = 8;

        // CC Types
        public const int CC_TYPE_AMEX = 1;
        public const int CC_TYPE_DINERS = 2;
        public const int CC_TYPE_DISC = 3;
        public const int CC_TYPE_DEBIT = 4;
        public const int CC_TYPE_MC = 5;
        public const int CC_TYPE_VISA = 6;

        // Sale Status
        public const int SALE_STATUS_INCOMPLETE = 0;
        public const int SALE_STATUS_PENDING = 1;
        public const int SALE_STATUS_COMPLETE = 2;
        public const int SALE_STATUS_FILED = 3;
        public const int SALE_STATUS_CANCELED = 4;

        // Delivery Status
        public const int DELIV_STATUS_NOT_DELIVERED = 1;
        public const int DELIV_STATUS_DELIVERED = 2;

        // Reference Types to use when linking Messages & Comments
        public const char REF_TYPE_MSG_TABLE = 'M';
        public const char REF_TYPE_RECIPIANT_TABLE = 'B';

        // Delivery Zones
        public const long DELIVERY_ZONE_NA = 1;
        public const long DELIVERY_ZONE_WIRE_OUT = 2;

        // Delivery Types
        public const long DELIVERY_TYPE_CARRY_OUT = 1;
        public const long DELIVERY_TYPE_LOCAL = 2;
        public const long DELIVERY_TYPE_PICKUP = 3;
        public const long DELIVERY_TYPE_WIRE_OUT = 4;
        public const long DELIVERY_TYPE_POOL = 5;
        
        public static Color BTN_PRESS_BACK_COLOR = Color.FromArgb(0xFF, 0xDE, 0x40);
        public static Color BTN_PRESS_BORDER_COLOR = Color.FromArgb(0xED, 0x87, 0x0B);
        public static Color BTN_FOCUS_BORDER_COLOR = Color.FromArgb(0xED, 0xDB, 0x25);
        public static Color BTN_DISABLED_BACK_COLOR = Color.FromArgb(0xD7, 0xD7, 0xD7);
        public static Color BTN_ATTACH_BACK_COLOR = Color.FromArgb(0xC7, 0xFF, 0xAF);
        public static Color BTN_ATTACH_BORDER_COLOR = Color.FromArgb(0x2A, 0x7F, 0x00);
	    public static Color BTN_SEND_BACK_COLOR = Color.FromArgb(0xA9, 0xD3, 0xCE);
        public static Color BTN_SEND_BORDER_COLOR = Color.FromArgb(0x36, 0x6B, 0x65);
        public static Color BTN_ESCAPE_BACK_COLOR = Color.FromArgb(0xEC, 0xE2, 0x9F);
        public static Color BTN_ESCAPE_BORDER_COLOR = Color.FromArgb(0xAE, 0x53, 0x3A);
        public static Color BTN_TAKE_PICTURE_BACK_COLOR = Color.FromArgb(0xE1, 0xB9, 0xB9);
        public static Color BTN_TAKE_PICTURE_BORDER_COLOR = Color.FromArgb(0xBE, 0x68, 0x68);
        public static Color BTN_BROWSE_BACK_COLOR = Color.FromArgb(0x86, 0x9B, 0xD5);
        public static Color BTN_BROWSE_BORDER_COLOR = Color.FromArgb(0x3C, 0x5A, 0xAA);
        public static Color BTN_REMOVE_BACK_COLOR = Color.FromArgb(0xF3, 0xCB, 0xD6);
        public static Color BTN_REMOVE_BORDER_COLOR = Color.FromArgb(0x96, 0x00, 0x3D);

        public const int DEFAULT_WEATHER_GADGET_REFRESH_INTERVAL = 15;

        /// <summary>
        /// Default time given to ping to do it's thing.  100 is supposed to be plenty, but I've tested 
        /// with 5ms on a pretty darn stable connection and found that about 20% of the time the initial 
        /// ping took twice as long.  10ms should be enough for the coordinator to send a connection canel 
        /// and I'm determined to get this right.
        /// </summary>
        public const int INTERNET_CONNECTION_PING_TIMEOUT = 10;

        #region Singleton
        public static readonly Color CALBETEC_GOLD = Color.FromArgb(209, 188, 97);

        private static GeneralInfo _instance = null;

        /// <summary>
        /// The instance is built once by the type initializer, before the first use of any static
        /// member. Every collection stays null until Load is called on it.
        /// </summary>
        static GeneralInfo()
        {
            _instance = new GeneralInfo();
        }
        #endregion

        private TaxCodeCollection _taxCodes;
        private StoreCollection _stores;
        private DeliveryZoneCollection _deliveryZones;
        private WireServiceCollection _wireServices;
        private CanadianProvinceCollection _canadianProvinces;
        private WireCodeCollection _wireCodes;
        private SysProducts _sysProducts;
        private QuickSaleProducts _quickSaleProducts;
        private CurrencySettings _currencySettings;
        private DefaultWireCodes _defaultWireCodes;

        public TaxCodeCollection TaxCodes
        {
            get { return _taxCodes; }
        }

        public StoreCollection Stores
        {
            get { return _stores; }
        }
        
        public DeliveryZoneCollection DeliveryZones
        {
            get { return _deliveryZones; }
        }
        
        public WireServiceCollection WireServices
        {
            get { return _wireServices; }
        }
        
        public CanadianProvinceCollection CanadianProvinces
        {
            get { return _canadianProvinces; }
        }

        public WireCodeCollection WireCodes
        {
            get { return _wireCodes; }
        }

        public SysProducts SysProducts
        {
            get { return _sysProducts; }
        }

        public QuickSaleProducts QuickSaleProducts
        {
            get { return _quickSaleProducts; }
        }

        public CurrencySettings CurrencySettings
        {
            get { return _currencySettings; }
        }

        public DefaultWireCodes DefaultWireCodes
        {
            get { return _defaultWireCodes; }
        }

        #region Singleton
        public static GeneralInfo Instance
        {
            get { return _instance; }
        }

        #endregion

        /// <summary>
        /// Load must run before any collection property or GetOrderType is used, since those read
        /// these fields directly. Calling it again builds fresh collections and replaces the
        /// fields, while callers that already fetched a collection keep the old object.
        /// </summary>
        public void Load()
        {
            Log.Write(LogLevel.Debug, "Loading GeneralInfo");
            // Load each collection
            _taxCodes = new TaxCodeCollection();
            _stores = new StoreCollection();
            _deliveryZones = new DeliveryZoneCollection();
            _wireServices = new WireServiceCollection();
            _canadianProvinces = new CanadianProvinceCollection();
            _wireCodes = new WireCodeCollection();
            _sysProducts = new SysProducts();
            _currencySettings = new CurrencySettings();
            _defaultWireCodes = new DefaultWireCodes();
            _quickSaleProducts = new QuickSaleProducts();

            Log.Write(LogLevel.Debug, "Finished loading GeneralInfo");
        }

        /// <summary>
        /// This method will split a floristCode string into it's two parts, the first being
        /// the floristCode and the latter being the suffix.
        /// 
        /// The floristCode string can be of varying length depending on a number of factors, but
        /// we should assume that it is a max of 11 digits.  The last two(2) characters will 
        /// always be the suffix if the string is at least 2 characters in length.
        /// </summary>
        /// <param name="floristCode"></param>
        /// <param name="memberCode"></param>
        /// <param name="suffix"></param>
        public void SplitFloristCode(String floristCode, out String memberCode, out String suffix)
        {
            suffix = String.Empty;
            // Anything longer than 11 characters is cut to its first 11. A null floristCode throws
            // a NullReferenceException at this point.
            if (floristCode.Length > 11)
            {
                floristCode = floristCode.Substring(0, 11);
            }
            // Codes shorter than two characters get no suffix, so "A" gives member code "A" and an
            // empty suffix. An empty string gives empty member code and suffix.
            if (floristCode.Length >= 2)
            {
                suffix = floristCode.Substring(floristCode.Length - 2, 2);
            }

            // The member code is whatever precedes the suffix. For example, "ABCDEFGHIJKLM" is
            // first cut to "ABCDEFGHIJK", which then gives member code "ABCDEFGHI" and suffix
            // "JK".
            memberCode = floristCode.Substring(0, floristCode.Length - suffix.Length);
            Log.Write(LogLevel.Debug, String.Format("Split floristCode {0} into member code {1} and suffix {2}", floristCode,
                                                     memberCode, suffix));
        }

        /// <summary>
        /// The checks run in a fixed order and the first match wins, so a sender code matching a
        /// default code overrides the wire service ID. Any input that matches nothing is classed as
        /// Incoming. The method requires Load to have run, or the default wire code lookups throw,
        /// and a null senderWireCode also throws.
        /// </summary>
        public OrderType GetOrderType(string senderWireCode, int msgWireServieID)
        {
            OrderType orderType = OrderType.Incoming;
            senderWireCode = senderWireCode.ToUpper();

            // Only the first 7 characters are compared for the FAH and FOL defaults, so any sender
            // code starting with those defaults matches. For example, with a default of "ABCDEFG",
            // the sender code "ABCDEFG12" still matches.
            string wiretypecode = senderWireCode.Length > 7 ? senderWireCode.Substring(0, 7) : senderWireCode;
            if (wiretypecode == _defaultWireCodes.DefaultFAH.ToUpper())
            {
                orderType = OrderType.FAH;
            }
            else if (wiretypecode == _defaultWireCodes.DefaultFOL.ToUpper())
            {
                orderType = OrderType.FOL;
            }
            else if (senderWireCode == _defaultWireCodes.DefaultEFlorist.ToUpper())
            {
                orderType = OrderType.EFlorist;
            }
            else if (senderWireCode == _defaultWireCodes.DefaultWebOrder.ToUpper())
            {
                orderType = OrderType.Web;
            }
            else if (msgWireServieID == (int) CALBETEC.Mercury.Common.WireServiceID.DOV)
            {
                orderType = OrderType.DOV;
            }
            else if (msgWireServieID == (int) CALBETEC.Mercury.Common.WireServiceID.BLM)
            {
                orderType = OrderType.BLM;
            }
            Log.Write(LogLevel.Debug, "Message type for " + senderWireCode + " is " + Enum.GetName(typeof(OrderType), orderType));

            return orderType;
        }

    }
}
