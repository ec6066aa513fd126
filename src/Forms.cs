namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Numbers printable form layouts explicitly from 0 to 7, with DefaultForms as the zero
    /// default.
    /// </summary>
    public enum Forms : int
    {
        DefaultForms = 0,
        BillingInvoiceLetter = 1,
        BillingInvoiceLegal = 2,
        WorkingInvoiceLetter = 3,
        WorkingInvoiceLegal = 4,
        TrifoldCard = 5,
        PoolTicket = 6,
        GeneralPrinting = 7
    }
}
