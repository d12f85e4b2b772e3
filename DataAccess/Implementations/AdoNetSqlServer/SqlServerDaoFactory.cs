/*
 * Concrete factory whose AuditLogDao property builds a new SqlServerAuditLogDao on every read.
 */
using LANLETRA.AuditLogRetention.DataAccess.Interfaces;

namespace LANLETRA.AuditLogRetention.DataAccess.Implementations.AdoNetSqlServer
{
    public class SqlServerDaoFactory : DaoFactory
    {
        public override IAuditLogDao AuditLogDao
        {
            get { return new SqlServerAuditLogDao(); }
        }
    }
}
