/*
 * Abstract base from which callers obtain an audit-log data access object.
 */
using LANLETRA.AuditLogRetention.DataAccess.Interfaces;

namespace LANLETRA.AuditLogRetention.DataAccess
{
    public abstract class DaoFactory
    {
        public abstract IAuditLogDao AuditLogDao { get; }
    }
}
