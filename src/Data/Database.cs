namespace CALBETEC.Mercury.Common.Data
{
    /// <summary>
    /// Constants relating to database communication
    /// </summary>
    public enum Database
    {
        /// <summary>
        /// Not set
        /// </summary>
        None = 0,
       
        /// <summary>
        /// Store procedure names
        /// </summary>
        Store = 1,
       
        /// <summary>
        /// CALBETEC Database ( some people say enterprise )
        /// </summary>
        CALBETEC = 2,

        /// <summary>
        /// Store procedure for logging
        /// </summary>
        Logs = 5,

        /// <summary>
        /// Store procedure Store DB Secure Assets
        /// </summary>
        StoreSA = 7,

        /// <summary>
        /// Store procedure CALBETEC DB Secure Assets
        /// </summary>
        FTDSA = 8,

        /// <summary>
        /// Store procedure Logs DB Secure Assets
        /// </summary>
        LogsSA = 11,

        /// <summary>
        /// Store procedure UserData DB Secure Assets
        /// </summary>
        UserDataSA = 12
    }
}
