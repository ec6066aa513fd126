namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Numbers card brands, with 0 as Invalid and no member for 4.
    /// </summary>
    public enum CreditCardType : int
    {
        Invalid = 0,
        Amex = 1,
        DinersClub = 2,
        Discover = 3,
        MasterCard = 5,
        Visa = 6
    }
}
