namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Individual Organization Type Codes
    /// Values are taken from the MERC.INDV_ORG_TYP table 
    /// in order to ensure the values are always in sync.
    /// 
    /// The enumeration has been abbreviated to include only those currently
    /// being used by COM components.
    /// </summary>
    public enum IndvOrgTypCd
    {
        /// <summary>
        /// Each value is the character code of a letter, for example Employee 69 is 'E' and Store
        /// 83 is 'S'; values are explicit so the order of members may change but the numbers must
        /// not.
        /// </summary>
        Employee = 69,
        Message = 77,
        OrderItem = 79,
        Contact = 67,
        Store = 83,
        Customer = 85,
        Vendor = 86,
        /// <summary>
        /// CreditCard is 36, the '$' sign, the only code here outside the letter range.
        /// </summary>
        CreditCard = 36,
        OrderEntry = 87,
        Product = 80,
        Sale = 88,
        Ticket = 65,
        Recipient = 66,
        Statement = 68,
        Reconcile = 82,
        WireService = 70,
        CreditCardTyp = 84,
        PosPaidOutTyp = 73,
        PosSession = 71,
        OrderLifeCycle = 76,
        DeliveryZone = 72,
        Route = 74,
        DelZonePoolAddr = 75,
        Events = 78,
        EventLocation = 81
    };

    /// <summary>
    /// The status of a mercury message
    /// </summary>
    public enum MercuryMessageStatus
    {
        /// <summary>
        /// Values start at 1, so a zero from default(MercuryMessageStatus) matches no member.
        /// </summary>
        Idle = 1,
        PostingOut = 2,
        WaitingPosting = 3,
        WaitingNoPost = 4,
        Retrieving = 5,
        PostingStatus = 6,
        RetrievingStatus = 7,
        NoService = 8
    };

    /// <summary>
    /// the types of mercury settings
    /// </summary>
    public enum MercurySettingType
    {
        Client = 1,
        Server = 2,
        CommPool = 3,
        DocCenter = 4
    };

    /// <summary>
    /// The status of a mercury message
    /// </summary>
    public enum MessageStatus
    {
        /// <summary>
        /// Values are letter codes, for example Pending 80 is 'P' and Sent 83 is 'S', and they have
        /// gaps such as 72, 75 and 77, so a cast of any int in 65..90 may give an unnamed value.
        /// </summary>
        AskReceived = 65,
        OrderReturned = 66,
        CancelPending = 67,
        CancelDenied = 68,
        Error = 69,
        Forwarded = 70,
        EFOSRejected = 71,
        AnswerReceived = 73,
        Rejected = 74,
        Adjusted = 76,
        CancelConfirmed = 78,
        OrderOnTruck = 79,
        Pending = 80,
        OrderReady = 81,
        Received = 82,
        Sent = 83,
        AnswerSent = 84,
        OrderDelivered = 86,
        AskSent = 88,
        Resent = 89,
        Exception = 90
    };

    /// <summary>
    /// The status codes that can be set on a
    /// mercury message
    /// </summary>
    public enum MessageStatusCD
    {
        /// <summary>
        /// Each member takes its value from MessageStatus, so a change to a value there changes the
        /// code here as well and keeps the two enums equal.
        /// </summary>
        MESSAGE_ASK_RECEIVED = (int)MessageStatus.AskReceived,
        MESSAGE_ORDER_RETURNED = (int)MessageStatus.OrderReturned,
        MESSAGE_CANCEL_PENDING = (int)MessageStatus.CancelPending,
	    MESSAGE_CANCEL_DENIED = (int)MessageStatus.CancelDenied,
	    MESSAGE_ERROR = (int)MessageStatus.Error,
	    MESSAGE_FORWARDED = (int)MessageStatus.Forwarded,
	    MESSAGE_EFOS_REJECTED = (int)MessageStatus.EFOSRejected,
	    MESSAGE_ANSWER_RECEIVED = (int)MessageStatus.AnswerReceived,
	    MESSAGE_REJECTED = (int)MessageStatus.Rejected,
	    MESSAGE_ADJUSTED = (int)MessageStatus.Adjusted,
	    MESSAGE_CANCEL_CONFIRMED = (int)MessageStatus.CancelConfirmed,
	    MESSAGE_ORDER_ONTRUCK = (int)MessageStatus.OrderOnTruck,
	    MESSAGE_PENDING = (int)MessageStatus.Pending,
	    MESSAGE_ORDER_READY = (int)MessageStatus.OrderReady,
	    MESSAGE_RECEIVED = (int)MessageStatus.Received,
	    MESSAGE_SENT = (int)MessageStatus.Sent,
	    MESSAGE_ANSWER_SENT = (int)MessageStatus.AnswerSent,
	    MESSAGE_ORDER_DELIVERED = (int)MessageStatus.OrderDelivered,
	    MESSAGE_ASK_SENT = (int)MessageStatus.AskSent,
	    MESSAGE_RESENT = (int)MessageStatus.Resent,
        MESSAGE_EXCEPTION = (int)MessageStatus.Exception
    };

    /// <summary>
    /// The mercury message type ids
    /// </summary>
    public enum MessageTypID
    {
        /// <summary>
        /// Incoming types use odd numbers and the matching outgoing type is one less, for example
        /// ORD_IN 771 and ORD_OUT 770, so the low bit tells the direction.
        /// </summary>
        GEN_IN = 769,
        ORD_IN = 771,
        CAN_IN = 773,
        REJ_IN = 775,
        CON_IN = 777,
        DEN_IN = 779,
        FOR_IN = 781,
        ASK_IN = 783,
        ANS_IN = 785,
    
        /// <summary>
        /// These outgoing types use even numbers from 786 upward and have no incoming partner in
        /// this enum.
        /// </summary>
        RSD_OUT = 786,
        SUS_OUT = 788,
        RES_OUT = 790,
        RET_OUT = 792,
        REC_OUT = 794,
        ADJ_OUT = 796,
        CRD_OUT = 798,
        SSO_OUT = 800,
    
        GEN_OUT = 768,
        ORD_OUT = 770,
        CAN_OUT = 772,
        REJ_OUT = 774,
        CON_OUT = 776,
        DEN_OUT = 778,
        FOR_OUT = 780,
        ASK_OUT = 782,
        ANS_OUT = 784
    };

    /// <summary>
    /// The status of our order on a mercury message
    /// </summary>
    public enum OrderType
    {
        Incoming = 1,
        FAH = 2,
        FOL = 3,
        Web = 4,
        DOV = 5,
        BLM = 6,
        EFlorist = 7
    };

    /// <summary>
    /// Values are explicit and start at 1, with no zero member.
    /// </summary>
    public enum RefundStatus
    {
        RefundedTicket = 1,
        MultiTicket = 2,
        UndeliveredTicket = 3,
        CouponOnTicket = 4,
        CouponOnSale = 5,
        SaleStatus = 6,
        GiftCardSold = 7,
        GiftCardPaid = 8,
        Unused = 9,
        WireServiceCust = 10,
        RefundedSale = 11,
        HousePayment = 12,
        UndeliveredSale = 13
    };

    /// <summary>
    /// The status of a mercury message
    /// </summary>
    public enum RequiresAttention
    {
        Unattached = 1,
        Resendable = 2,
        Unacknowledged = 3,
        Incomplete = 4,
        OnHold = 5
    };

    /// <summary>
    /// None is 0, so a default StatsReset means no reset.
    /// </summary>
    public enum StatsReset
    {
        None = 0,
        Incoming = 1,
        Outgoing = 2
    }

    /// <summary>
    /// The codes of the wire service
    /// </summary>
    public enum WireServiceID
    {
        /// <summary>
        /// Undefined is 0, so a default WireServiceID resolves to Undefined.
        /// </summary>
        Undefined = 0,
        CALBETEC = 1,
        TEL = 2,
        AFS = 3,
        DOV = 4,
        BLM = 5,
        LocalStore = 6,
        VNS = 7
    };


    /// <summary>
    /// Whether an order is local, wired out or both
    /// </summary>
    public enum LocalOrWireout
    {
        /// <summary>
        /// BOTH is 3, which equals LOCAL combined with WIREOUT as bits, although the enum has no
        /// Flags attribute.
        /// </summary>
        LOCAL = 1,
        WIREOUT = 2,
        BOTH = 3
    };

    /// <summary>
    /// Common results of workers
    /// </summary>
    public enum WorkResult
    {
        Success = 1,
        Error = 2,
        Timeout = 3
    }

    /// <summary>
    /// the exceptions codes that can be thrown
    /// </summary>
    public enum MercuryErrorCode
    {
        /// <summary>
        /// Codes 1 to 77 run without gaps, Unknown is 99 and the license, message and database
        /// codes sit at 9996 to 9999, so a new code goes below 99 to keep them apart.
        /// </summary>
        NoError = 0,                      // no errors
        NoRecordsFound = 1,               // nothing returned
        PrinterUnavailable = 2,           // printer
        FormUnavailable = 3,              // form
        FileNotFound = 4,                 // file
        MissingParameter = 5,             // param exceptions
        UserAlreadyExists = 6,            // user
        InvalidParameter = 7,             // param exceptions
        UnknownCreditCard = 8,            // credit card
        UnableToVerifyCreditCard = 9,     // credit card
        EmployeeIDInUse = 10,             // cUser
        PrintFormDisabled = 11,           // printing
        UnknownPrintJobRequest = 12,      // printing
        NoFloristsFoundInAutoSearch = 13, // routed orders
        NoFacilitiesForFlorist = 14,      // florist
        IDInUse = 15,                     // holiday
        CustomerIDInUse = 16,             // mercury/customer
        ProductCodeInUse = 17,            // catalog
        CantDeleteCCTrans = 18,           // transactions
        SettlementAlreadyLocked = 19,     // settlements
        SettlementNotLocked = 20,         // settlements
        CommunicatingSettlement = 21,     // settlements
        InvalidSaleID = 22,               // sale
        SaleMissingData = 23,             // sale
        InvalidTicketID = 24,             // ticket
        SaleNotDisplayable = 25,          // sale
        CompletingOrder = 26,             // general order exception
        /// <summary>
        /// WarningNoError is a code of its own and is not equal to NoError, so a check against
        /// NoError alone treats it as a failure.
        /// </summary>
        WarningNoError = 27,              // ticket validation error
        CantDeleteSale = 28,              // cleanup
        WireServiceHasNoDirectory = 29,   // wire service directory
        InvalidBatchID = 30,              // ticket
        InvalidReconcileID = 31,          // reconcile
        CommpoolUnavailable = 32,         // pager
        NoChangesAllowed = 33,            // user
        AskMessageRequired = 34,          // send message, send answer BZ 1-12707
        OIWithCredit = 35,                // remove a ticket from needing
        CantDeleteCustomer = 36,          // customer
        CantDeleteProduct = 37,           // product
        CantDeleteStatementBatch = 38,    // cleanup
        GLDate = 39,                      // GL Export
        GLBalance = 40,                   // GL Export
        GLNoAccount = 41,                 // GL Export
        CantDeleteGLExport = 42,          // Cleanup
        POSSessionAlreadyOpen = 43,       // Open Pos Session
        POSSessionNotOpen = 44,           // Open Pos Session
        LoginFailed = 45,                 // UI proxy login failed
        CantCancelSale = 46,              // Cancel sale failed
        BarcodeInUseAsBarcode = 47,
        BarcodeInUseAsProductCode = 48,
        CustomerDoesntExist = 49,
        PurgeUnableToLogCustomerInfo = 50,
        CantDeleteCustDefaultPayType = 51,
        CantDeleteCustTotalBalanceDue = 52,
        CantDeleteCustUnpaidTicket = 53,
        CantDeleteCustPendingSale = 54,
        InvalidCustAccountNbr = 55,
        RetrievingDocCenterTemplates = 56,
        ComError = 57,
        RetrievingStoreInfo = 58,
        RetrievingTicketInfo = 59,
        RetrievingStatementInfo = 60,
        RetrievingCustomerInfo = 61,
        InvalidStatementID = 62,
        InvalidCustomerID = 63,
        ReplyToEmailAddressRequired = 64,
        DefaultFaxCoverLetterRequired = 65,
        DefaultEmailCoverLetterRequired = 66,
        CantFaxEmailStatements = 67,
        CantUpdatePayment = 68,
        AddressVerificationFailed = 69,
        StatementSameDayGeneration = 70,
        StatementPastDateGeneration = 71,
        TicketAlreadyAttached = 72,
        MissingUserName = 73,
        MissingPassword = 74,
        AccessDenied = 75,
        MissingConfigurationSetting = 76,
        OrderAlreadyAddedToRoute = 77,
        Unknown = 99,                     // unknown
        ModuleNotLicensed = 9996,         // license error
        OverConcurrentLicenseCount = 9997, // license error
        UnsupportedMessage = 9998,        // message type not supported
        DatabaseError = 9999              // database access error
    };
}
