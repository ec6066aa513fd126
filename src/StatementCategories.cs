namespace CALBETEC.Mercury.Common
{
    ///<summary>The sales status of a given ticket.</summary>
    public enum TicketPaid
    {       
        /// <summary>
        /// NotPaidInFull is 0, so a default TicketPaid is not paid.
        /// </summary>
        NotPaidInFull = 0,              
        PaidInFullInStmt = 1,        
        /// <summary>
        /// PaidInFullNotInStmt is -1, so paid in full is any nonzero value and a sign test tells
        /// inside from outside a statement.
        /// </summary>
        PaidInFullNotInStmt = -1
    }

    /// <summary>
    /// Statement Products
    /// </summary>
    public enum ProductStatementCategory
    {
        /// <summary>
        /// Values run from 1 to 8 without gaps.
        /// </summary>
        Product = 1,
        Service = 2,
        Relay = 3,
        Delivery = 4,
        SalesTax = 5,
        Coupon = 6,
        GiftCertificate = 7,
        Retrans = 8
    }
}
