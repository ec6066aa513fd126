/*
 * Enumerates configuration groups. Most members count up implicitly, but the explicit values leave
 * 11, 15 and 17 unused.
 */
using System;

namespace CALBETEC.Mercury.Common
{
    [Serializable()]
    public enum ConfigGroup
    {
        PLLS = 1,
        CommPool2,
        Email,
        Fax,
        FaxEmailSchedulerMonitor,
        Advantage,
        Logging,
        UDA,
        WebServer,
        DocCenter,
        AddressVerification = 12,
        Accounting,
        Dashboard,
        /// <summary>
        /// The explicit 16 skips 15, and Dashboard before it is 14.
        /// </summary>
        Picture = 16,
        FOLProductUpload = 18,
        Localization,
        ASU,
        ProductionTools,
        Unity,
        WebAddressVerification,
        /// <summary>
        /// Ends the sequence at 24.
        /// </summary>
        ActiveDirectory
    }
}
