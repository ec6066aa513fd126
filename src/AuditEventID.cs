/*
 * Enumerates audit event identifiers. AUDIT_NONE is the zero default, and AUDIT_ORD_CREATE starts
 * the implicit count at 1.
 */
using System;

namespace CALBETEC.Mercury.Common
{
    [Serializable()]
    public enum AuditEventID
    {
        AUDIT_NONE = 0,
        AUDIT_ORD_CREATE = 1, 
        AUDIT_ORD_UPDATE,
        AUDIT_ORD_REFUND,
        AUDIT_ORD_RESEND_CC,
        AUDIT_ORD_CC_VOICE_AUTH,
        AUDIT_ORD_CANCEL_SALE,
        AUDIT_CUST_ADD_ACCOUNT,
        AUDIT_CUST_UPD_ACCOUNT,
        AUDIT_CUST_EDIT_CC,
        AUDIT_CUST_MERGE,
        AUDIT_CUST_ENTER_ROA,
        AUDIT_CUST_CANCEL_ROA,
        AUDIT_CUST_ADD_CUST,
        /// <summary>
        /// Takes 14, one past the last real event. Each event inserted before it raises its value
        /// by one.
        /// </summary>
        AUDIT_LAST_EVENT
    }
}
