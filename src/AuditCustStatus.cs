/*
 * Enumerates customer audit status codes. Only the first member has an explicit value of 1, and
 * each later one counts up by one, so the last member, AUDIT_STATUS_CUST_TEXT_MESSAGE, is 16.
 */
using System;

namespace CALBETEC.Mercury.Common
{
    [Serializable()]
    public enum AuditCustStatus
    {
        AUDIT_STATUS_CUST_CREATED = 1,
        /// <summary>
        /// Implicitly 2. Inserting a member above this one shifts its number and every number after
        /// it.
        /// </summary>
        AUDIT_STATUS_CUST_HOUSE_ACCOUNT,
        AUDIT_STATUS_CUST_MERGED,
        AUDIT_STATUS_CUST_PURGED,
        AUDIT_STATUS_CUST_UPDATED,
        AUDIT_STATUS_CUST_PAYMENT,
        AUDIT_STATUS_CUST_PAYMENT_CANCELLED,
        AUDIT_STATUS_CUST_STATEMENT_EMAILED,
        AUDIT_STATUS_CUST_STATEMENT_FAXED,
        AUDIT_STATUS_CUST_VIEWED,
        AUDIT_STATUS_CUST_CC_PURGED,
        AUDIT_STATUS_CUST_FINANCE_CHARGE_DELETED,
        AUDIT_STATUS_CUST_EMAIL_ADDRESSES,
        AUDIT_STATUS_CUST_EMAILED,
        AUDIT_STATUS_CUST_PAYMENT_EMAILED,
        AUDIT_STATUS_CUST_TEXT_MESSAGE
    }
}
