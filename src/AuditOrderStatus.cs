/*
 * Enumerates order audit status codes. They count up by one from AUDIT_STATUS_ORD_FILED at 1 to
 * AUDIT_STATUS_ORD_TEXT_MESSAGE at 23, and zero, the default, has no name.
 */
using System;

namespace CALBETEC.Mercury.Common
{
    [Serializable()]
    public enum AuditOrderStatus
    {
        AUDIT_STATUS_ORD_FILED = 1,
        AUDIT_STATUS_ORD_TRANSFERRED,
        AUDIT_STATUS_ORD_COMPLETED,
        AUDIT_STATUS_ORD_INCOMPLETE,
        AUDIT_STATUS_ORD_UPDATED,
        AUDIT_STATUS_ORD_DELIVERY_STATUS,
        AUDIT_STATUS_ORD_FAXED,
        AUDIT_STATUS_ORD_EMAILED,
        AUDIT_STATUS_ORD_REFUND,
        AUDIT_STATUS_ORD_COD,
        /// <summary>
        /// Implicitly 11. Every member's number depends on its position, so inserting one above
        /// this shifts it.
        /// </summary>
        AUDIT_STATUS_ORD_CANCELLED,
        AUDIT_STATUS_ORD_PICTURE,
        AUDIT_STATUS_ORD_CREDIT_CARD,
        AUDIT_STATUS_ORD_COMMENTS,
        AUDIT_STATUS_ORD_REDELIVER,
        AUDIT_STATUS_ORD_AOP_STATUS,
        /// <summary>
        /// AUDIT_STATUS_ORD_WIREOUT_ERROR is 17 and AUDIT_STATUS_ORD_WIREOUT_COMPLETE is 18.
        /// </summary>
        AUDIT_STATUS_ORD_WIREOUT_ERROR,
        AUDIT_STATUS_ORD_WIREOUT_COMPLETE,
        AUDIT_STATUS_ORD_PENDING,
        AUDIT_STATUS_ORD_VIEWED,
        AUDIT_STATUS_ORD_DEL_CONF_SENT,
        AUDIT_STATUS_ORD_DISCOUNT,
        AUDIT_STATUS_ORD_TEXT_MESSAGE
    }
}
