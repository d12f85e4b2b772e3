using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace LANLETRA.AuditLogRetention.DataAccess.Bases
{
    /// <summary>
    /// Static wrapper over one Enterprise Library Database. Every method builds its command with
    /// GetSqlStringCommand and then overwrites CommandType, so CommandType.StoredProcedure makes
    /// commandText a procedure name.
    /// </summary>
    public static class AdoNetDb
    {
        /// <summary>
        /// Built once from the default database in configuration. If that fails, the type
        /// initializer fails and every later call throws TypeInitializationException.
        /// </summary>
        private static readonly Database Db = DatabaseFactory.CreateDatabase();

        /// <summary>
        /// Bases update method. 
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Update(string commandText, IDbDataParameter[] parameters, CommandType commandType)
        {
            using (DbCommand dbCommand = Db.GetSqlStringCommand(commandText))
            {
                dbCommand.CommandType = commandType;

                // null means no parameters. The caller's parameter objects themselves are added to
                // the command.
                if (parameters != null)
                    dbCommand.Parameters.AddRange(parameters);

                return Db.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Bases insert method.
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        /// <param name="getId">Gets or sets a value that indicates if it returns in the execution and 
        /// id of the inserted row.</param>
        /// <returns>The id of the inserted row, or -1.</returns>
        public static int Insert(string commandText, IDbDataParameter[] parameters, CommandType commandType, bool getId)
        {
            int insertId = -1;

            using (DbCommand dbCommand = Db.GetSqlStringCommand(commandText))
            {
                dbCommand.CommandType = commandType;
                // Zero removes the timeout, so an insert can wait indefinitely; the other methods
                // keep the provider's default.
                dbCommand.CommandTimeout = 0;

                if (parameters != null)
                    dbCommand.Parameters.AddRange(parameters);

                if (getId)
                {
                    // The scalar must be non-null and print as an int. Null throws
                    // NullReferenceException, DBNull prints as "" and throws FormatException, and
                    // a decimal with no fraction digits such as 42 prints as "42" and parses.
                    insertId = int.Parse(Db.ExecuteScalar(dbCommand).ToString());
                }
                else
                {
                    Db.ExecuteNonQuery(dbCommand);
                }
            }
            // -1 whenever getId is false.
            return insertId;
        }

        /// <summary>
        /// Bases insert method.
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        public static void Insert(string commandText, IDbDataParameter[] parameters, CommandType commandType)
        {
            Insert(commandText, parameters, commandType, false);
        }

        /// <summary>
        /// Bases delte method.
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Delete(string commandText, IDbDataParameter[] parameters, CommandType commandType)
        {
            using (DbCommand dbCommand = Db.GetSqlStringCommand(commandText))
            {
                dbCommand.CommandType = commandType;

                if (parameters != null)
                    dbCommand.Parameters.AddRange(parameters);

                return Db.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Bases method to get a Dataset.
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        /// <returns>A DataSet containing data.</returns>
        public static DataSet GetDataSet(string commandText, IDbDataParameter[] parameters, CommandType commandType)
        {
            using (DbCommand dbCommand = Db.GetSqlStringCommand(commandText))
            {
                dbCommand.CommandType = commandType;

                if (parameters != null)
                    dbCommand.Parameters.AddRange(parameters);

                return Db.ExecuteDataSet(dbCommand);
            }
        }

        /// <summary>
        /// Bases method to get a DataTable.
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        /// <returns>A DataTable containing data.</returns>
        public static DataTable GetDataTable(string commandText, IDbDataParameter[] parameters, CommandType commandType)
        {
            DataTable dataTable = null;

            using (DbCommand dbCommand = Db.GetSqlStringCommand(commandText))
            {
                dbCommand.CommandType = commandType;

                if (parameters != null)
                    dbCommand.Parameters.AddRange(parameters);

                var dataSet = Db.ExecuteDataSet(dbCommand);

                // Null when the command returns no result set.
                if (dataSet.Tables.Count > 0)
                {
                    dataTable = dataSet.Tables[0];
                }

                return dataTable;
            }
        }

        /// <summary>
        /// Bases method to get a DataRow.
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        /// <returns>A DataRow containing data.</returns>
        public static DataRow GetDataRow(string commandText, IDbDataParameter[] parameters,
                                                         CommandType commandType)
        {
            DataRow dataRow = null;
            DataTable dataTable = GetDataTable(commandText, parameters, commandType);

            // Null for no table or no rows; rows after the first are ignored.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                dataRow = dataTable.Rows[0];
            }

            return dataRow;
        }


        /// <summary>
        /// Bases method to get a DataReader.
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        /// <returns>A IDataReader containing data.</returns>
        public static IDataReader GetDataReader(string commandText, IDbDataParameter[] parameters,
                                                CommandType commandType)
        {
            using (DbCommand dbCommand = Db.GetSqlStringCommand(commandText))
            {
                dbCommand.CommandType = commandType;

                if (parameters != null)
                    dbCommand.Parameters.AddRange(parameters);

                // The reader outlives this block, so the caller must close it to release the
                // connection.
                return Db.ExecuteReader(dbCommand);
            }
        }

        /// <summary>
        /// Bases method to get to execute a scalar statement.
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        /// <returns>Scalar value.</returns>
        public static object GetScalar(string commandText, IDbDataParameter[] parameters, CommandType commandType)
        {
            using (DbCommand dbCommand = Db.GetSqlStringCommand(commandText))
            {
                dbCommand.CommandType = commandType;

                if (parameters != null)
                    dbCommand.Parameters.AddRange(parameters);

                return Db.ExecuteScalar(dbCommand);
            }
        }

        /// <summary>
        /// Bases method to get to execute a procedure with out parameters
        /// </summary>
        /// <param name="commandText">Sql statement to execute.</param>
        /// <param name="parameters">Array of <see cref="IDbDataParameter"/> items.</param>
        /// <param name="commandType">Command type.</param>
        public static void GetOne(string commandText, IDbDataParameter[] parameters, CommandType commandType)
        {
            // Nothing is returned; results come back through output parameters, whose Value is set
            // on the objects in the caller's array.
            using (DbCommand dbCommand = Db.GetSqlStringCommand(commandText))
            {
                dbCommand.CommandType = commandType;

                if (parameters != null)
                    dbCommand.Parameters.AddRange(parameters);

                Db.ExecuteNonQuery(dbCommand);
            }
        }

        /// <summary>
        /// Escapes a string.
        /// </summary>
        /// <param name="s">The string to escape.</param>
        /// <returns>A escaped string.</returns>
        public static string Escape(string s)
        {
            // Null or empty gives the unquoted keyword NULL. Otherwise the value is trimmed,
            // single quotes are doubled and the result is wrapped in quotes: " O'Brien " becomes
            // 'O''Brien'. Whitespace-only input becomes '' rather than NULL.
            if (string.IsNullOrEmpty(s))
            {
                return "NULL";
            }

            return "'" + s.Trim().Replace("'", "''") + "'";
        }

        /// <summary>
        /// Escapes a string using a max length
        /// </summary>
        /// <param name="s">The string to escape.</param>
        /// <param name="maxLength">The desired maximum length.</param>
        /// <returns>A escaped string.</returns>
        public static string Escape(string s, int maxLength)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "NULL";
            }

            // Trimming first means leading spaces do not use up maxLength.
            s = s.Trim();

            if (s.Length > maxLength)
            {
                // The cut is made before quotes are doubled, so the quoted text can be longer than
                // maxLength: "a'b'c" with 3 becomes 'a''b'.
                s = s.Substring(0, maxLength);
            }

            // The second Trim removes spaces exposed by the cut: "ab cd" with 3 becomes 'ab'.
            return "'" + s.Trim().Replace("'", "''") + "'";
        }

        /// <summary>
        /// Creates a <see cref="IDbDataParameter"/> object.
        /// </summary>
        /// <param name="name">Name of the parameter to create.</param>
        /// <param name="dbType">Type of the parameter to create.</param>
        /// <param name="size">Size value of the parameter to create.</param>
        /// <param name="direction">Direction value of the parameter to create.</param>
        /// <param name="nullable">A nullable value of the parameter to create.</param>
        /// <param name="precision">A precision value of the parameter to create.</param>
        /// <param name="scale">A scale value of the parameter to create.</param>
        /// <param name="sourceColumn">SourceColumn of the parameter to create.</param>
        /// <param name="sourceVersion">SourceVersion of the parameter to create.</param>
        /// <param name="value">The value of the parameter to create.</param>
        /// <returns>A <see cref="IDbDataParameter"/> object with the specified parameters.</returns>
        public static IDbDataParameter CreateParameter(string name, DbType dbType, int size,
                                                       ParameterDirection direction, bool nullable, byte precision,
                                                       byte scale, string sourceColumn, DataRowVersion sourceVersion,
                                                       object value)
        {
            // Created through the provider factory so the parameter type matches the configured
            // database.
            IDbDataParameter param = Db.DbProviderFactory.CreateParameter();
            param.ParameterName = name;
            param.DbType = dbType;
            param.Size = size;
            param.Precision = precision;
            param.Scale = scale;
            // A C# null would leave the parameter without a value instead of sending SQL NULL, so
            // it becomes DBNull.Value.
            param.Value = (value ?? DBNull.Value);
            param.Direction = direction;
            param.SourceColumn = sourceColumn;
            param.SourceVersion = sourceVersion;

            return param;
        }

        /// <summary>
        /// Creates a database transaction.
        /// </summary>
        /// <returns>An open DbTransaction.</returns>
        public static DbTransaction CreateTransaction()
        {
            // The opened connection is reachable only through the returned transaction; the caller
            // owns closing it after commit or rollback.
            DbConnection dbConnection = Db.CreateConnection();
            dbConnection.Open();
            return dbConnection.BeginTransaction();
        }
    }
}
