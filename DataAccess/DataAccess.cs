/*
 * Reads the DataProvider app setting once, when this class is first used, and resolves a factory
 * from it; every AuditLogDao read then delegates to that factory.
 */
using System.Configuration;
using LANLETRA.AuditLogRetention.DataAccess.Interfaces;

namespace LANLETRA.AuditLogRetention.DataAccess
{
    public static class DataAccess
    {
        private static readonly string ConnectionStringName = ConfigurationManager.AppSettings.Get("DataProvider");
        private static readonly DaoFactory Factory = DaoFactories.GetFactory(ConnectionStringName);
        
        public static IAuditLogDao AuditLogDao 
        {
            get { return Factory.AuditLogDao; }
        }
    }
}
