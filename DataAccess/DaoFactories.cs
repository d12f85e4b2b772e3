using LANLETRA.AuditLogRetention.DataAccess.Implementations.AdoNetSqlServer;

namespace LANLETRA.AuditLogRetention.DataAccess
{
    /// <summary>
    /// Maps a DataProvider name to a DAO factory.
    /// </summary>
    public class DaoFactories
    {
        /// <summary>
        /// Retrieve a specific DaoFactory based on the dataProvider parameter.
        /// </summary>
        /// <param name="dataProvider">The dataProvider parameter to resolve.</param>
        /// <returns>A specific DaoFactory.</returns>
        public static DaoFactory GetFactory(string dataProvider)
        {
            // Every name, including unknown ones and null, yields SqlServerDaoFactory; a null
            // string reaches default rather than throwing.
            switch (dataProvider)
            {
                case "ADO.NET.SqlExpress":
                    return new SqlServerDaoFactory();
                case "ADO.NET.SqlServer":
                    return new SqlServerDaoFactory();
                default:
                    return new SqlServerDaoFactory();
            }
        }
    }
}
