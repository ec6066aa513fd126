namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Enumeration for possible LogLevel
    /// </summary>
    public enum LogLevel
    { 
        /// <summary>
        /// Levels rise with severity and leave gaps, so a comparison such as level &gt;= Warn
        /// selects Warn and Error, and new levels can go in between.
        /// </summary>
        Verbose     = 10000,
        Debug       = 30000,
        Info        = 40000,
        Warn        = 60000,
        Error       = 70000
    };
}
