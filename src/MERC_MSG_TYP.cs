/*
 * Groups Mercury message type names as string constants on a struct; being const, each value is
 * fixed at compile time and read through the type name without an instance.
 */
namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Enum of Mercury Message Types
    /// </summary>
    public struct MERC_MSG_TYP
    {
        public const string ADJUSTMENT_MESSAGE = "ADJUSTMENT MESSAGE";
        public const string ANSWER_MESSAGE = "ANSWER MESSAGE";
        public const string ASK_MESSAGE = "ASK MESSAGE";
        /// <summary>
        /// The text reads CANCEL ORDER rather than echoing the constant's name, as do the confirm,
        /// deny and reject entries.
        /// </summary>
        public const string CANCEL_MESSAGE = "CANCEL ORDER";
        public const string CONFIRM_MESSAGE = "CONFIRM CANCEL";
        public const string DENY_MESSAGE = "DENY CANCEL";
        public const string FORWARD_ORDER = "FORWARD ORDER";
        public const string CALBETEC_ORDER = "CALBETEC ORDER";
        public const string GENERAL_MESSAGE = "GENERAL MESSAGE";
        public const string REC_MESSAGE = "REC MESSAGE";
        public const string REJECT_MESSAGE = "REJECT ORDER";
        public const string RESUME_MESSAGE = "RESUME MESSAGE";
        public const string SUSPEND_MESSAGE = "SUSPEND MESSAGE";
        public const string TELEFLORA_ORDER = "TELEFLORA ORDER";
    }
}
