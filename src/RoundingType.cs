namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// The different rounding types that can be used when calculating taxes
    /// </summary>
    public enum RoundingType
    {
        /// <summary>
        /// Values are explicit and stored or compared as numbers, so the numbers must stay as they
        /// are when members are added.
        /// </summary>
        FourFiveSplit = 1,
        Up = 2,
        FiveSixSplit = 3,
        Truncate = 4
    }
}
