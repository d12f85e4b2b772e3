// Stand-in for Microsoft Enterprise Library Data (Microsoft.Practices.EnterpriseLibrary.Data), which the NuGet
// registry here does not serve. Only what AdoNetDb calls; each call hands on to ADO.NET: the provider factory
// named by the default connection string's providerName, and a connection opened for the call.
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Configuration
{
    /// <summary>
    /// The dataConfiguration section: defaultDatabase names the default connection string.
    /// </summary>
    public class DatabaseSettings : ConfigurationSection
    {
        [ConfigurationProperty("defaultDatabase", IsRequired = true)]
        public string DefaultDatabase
        {
            get { return (string)this["defaultDatabase"]; }
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    using Configuration;

    public static class DatabaseFactory
    {
        public static Database CreateDatabase()
        {
            DatabaseSettings settings = (DatabaseSettings)ConfigurationManager.GetSection("dataConfiguration");
            return new Database(ConfigurationManager.ConnectionStrings[settings.DefaultDatabase]);
        }
    }

    public class Database
    {
        private readonly string _connectionString;

        /// <summary>
        /// In this stub the constructor takes the connection settings and picks the provider
        /// itself; Enterprise Library's Database is abstract and is given a connection string and
        /// provider factory.
        /// </summary>
        public Database(ConnectionStringSettings settings)
        {
            _connectionString = settings.ConnectionString;
            DbProviderFactory = DbProviderFactories.GetFactory(settings.ProviderName);
        }

        public DbProviderFactory DbProviderFactory { get; private set; }

        public DbConnection CreateConnection()
        {
            DbConnection connection = DbProviderFactory.CreateConnection();
            connection.ConnectionString = _connectionString;
            return connection;
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            DbCommand command = DbProviderFactory.CreateCommand();
            command.CommandText = query;
            return command;
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            using (Open(command))
            {
                return command.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(DbCommand command)
        {
            using (Open(command))
            {
                return command.ExecuteScalar();
            }
        }

        public DataSet ExecuteDataSet(DbCommand command)
        {
            using (Open(command))
            {
                DbDataAdapter adapter = DbProviderFactory.CreateDataAdapter();
                adapter.SelectCommand = command;
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                return dataSet;
            }
        }

        /// <summary>
        /// The reader keeps its connection until it is closed.
        /// </summary>
        public IDataReader ExecuteReader(DbCommand command)
        {
            Open(command);
            return command.ExecuteReader(CommandBehavior.CloseConnection);
        }

        private DbConnection Open(DbCommand command)
        {
            command.Connection = CreateConnection();
            command.Connection.Open();
            return command.Connection;
        }
    }
}
