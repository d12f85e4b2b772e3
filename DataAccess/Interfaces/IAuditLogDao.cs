/*
 * Contract for persisting audit runs and entries: begin and complete calls for the audit and
 * clean-data runs, inserts for entries, items, sites and users, and a cleanup call.
 */
using LANLETRA.AuditLogRetention.Business.Entities;

namespace LANLETRA.AuditLogRetention.DataAccess.Interfaces
{
    public interface IAuditLogDao
    {
        void BeginProcessAuditData(Processes process);
        void CompleteProcessAuditData(Processes process);

        void BeginProcessCleanData(Processes process);
        void CompleteProcessCleanData(Processes process);

        void InsertAuditData(AuditData data);
        void InsertItem(Items item);
        void InsertSite(Sites site);
        void InsertUser(Users user);
        void CleanData();
    }
}
