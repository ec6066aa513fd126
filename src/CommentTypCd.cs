/*
 * Holds the fixed short codes that tag each kind of comment, as string constants gathered in a
 * struct. The codes run from three to five capital letters.
 */
namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// These are compile-time constants, so any assembly that uses them keeps the old string until
    /// it is rebuilt.
    /// </summary>
    public struct CommentTypCd
    {
        public const string OrderFrom = "OFROM";
        /// <summary>
        /// This is the only three-letter code; all the others have four or five letters.
        /// </summary>
        public const string OrderTo = "OTO";
        public const string DeliveryDateInstr = "DINST";
        public const string SpecialInstr = "SINST";
        public const string MessageHeader = "MHDR";
        public const string MessageFooter = "MFTR";
        public const string OrderHeader = "OHDR";
        public const string OrderFooter = "OFTR";
        public const string Operator = "OPER";
        public const string GeneralText = "GENTX";
        public const string ReasonText = "RSNTX";
        public const string Notes = "NOTES";
        public const string CreditReference = "CRDRF";
        public const string MultipleRecipients = "MRECP";
        public const string TicketReference = "TICRF";
        public const string OrderedBy = "ORDBY";
        public const string SelectionGuideRecipe = "RCPE";
        public const string FloristContact = "FLCON";
        public const string FloristInfo = "FLINF";
        public const string InvoiceAddress = "INVO";
    }
}
