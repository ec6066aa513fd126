namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// The various types of occasions for mercury orders
    /// </summary>
    public enum OccasionCode
    {
        /// <summary>
        /// Unknown is 0, so a default OccasionCode is Unknown and Other is a real choice at 8.
        /// </summary>
        Unknown = 0,
        Sympathy = 1,
        Illness = 2,
        Birthday = 3,
        BusinessGifts = 4,
        Holiday = 5,
        Maternity = 6,
        Anniversary = 7,
        Other = 8
    };
}
