namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Indicates what type of installation we are running.
    /// </summary>
    public enum InstallationType
    {
        /// <summary>
        /// Values are 0, 1, 2 and 4, each a single bit apart from Unknown, with 3 left unused.
        /// </summary>
        Unknown     = 0,
        Client      = 1,
        Server      = 2,
        DotNetClient = 4
    }
}
