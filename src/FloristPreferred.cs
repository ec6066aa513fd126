namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Ranks florist preference from FirstChoice at 0 to NotPreferred at 3.
    /// </summary>
    public enum FloristPreferred : int
    {
        FirstChoice = 0,
        Preferred,
        Normal,
        NotPreferred
    }
}
