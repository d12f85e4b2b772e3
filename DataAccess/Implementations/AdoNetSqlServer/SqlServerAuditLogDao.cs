/*
 * Maps the audit log data access calls onto stored procedures, one procedure per method, through
 * the shared static AdoNetDb helper. Each method copies fields of a business entity into a
 * parameter array in the order the procedure expects and executes it. Only the two Begin methods
 * read anything back, writing output parameters into the Processes object they were given. The
 * Complete methods send process.IdProcess as an input, which is the value a Begin call fills from
 * the database. No state is kept between calls, and database exceptions are not caught here, so
 * they reach the caller.
 */
using System;
using System.Data;
using LANLETRA.AuditLogRetention.Business.Entities;
using LANLETRA.AuditLogRetention.DataAccess.Bases;
using LANLETRA.AuditLogRetention.DataAccess.Interfaces;

namespace LANLETRA.AuditLogRetention.DataAccess.Implementations.AdoNetSqlServer
{
    public class SqlServerAuditLogDao : IAuditLogDao
    {
        #region IAuditLogDao Members

        #region AuditProcess
        /// <summary>
        /// Runs spBeginProcessAuditData and updates process in place with the two outputs, the
        /// process id and the last execution date; nothing is returned.
        /// </summary>
        public void BeginProcessAuditData(Processes process)
        {
            // Order matters: the outputs are read back by position, index 0 for @IdProcess and
            // index 6 for @LastExecutionDate, so adding or moving an entry shifts those indexes.
            // Output parameters are created with a null value, which CreateParameter turns into
            // DBNull, and any null entity property is sent as DBNull the same way.
            IDbDataParameter[] parameters =
            {
                AdoNetDb.CreateParameter("@IdProcess", DbType.Int32, 4, ParameterDirection.Output, true, 0, 0, null,
                                         DataRowVersion.Default, null),
                AdoNetDb.CreateParameter("@Site", DbType.String, 100, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.Site),
                AdoNetDb.CreateParameter("@ExecutionDate", DbType.DateTime, 8, ParameterDirection.Input, false, 0, 0,
                                         null,
                                         DataRowVersion.Default, process.ExecutionDate),
                AdoNetDb.CreateParameter("@Status", DbType.String, 1, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.Status),
                AdoNetDb.CreateParameter("@Message", DbType.String, 2000, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.ProcessMessage),
                AdoNetDb.CreateParameter("@ExportedToOLAP", DbType.Boolean, 2, ParameterDirection.Input, false, 0, 0, 
                                         null, DataRowVersion.Default, process.ExportedToOlap),
                AdoNetDb.CreateParameter("@LastExecutionDate", DbType.DateTime, 8, ParameterDirection.Output, false, 0,
                                         0,
                                         null, DataRowVersion.Default, null)
            };

            // GetOne executes without reading a result set and does not set CommandTimeout, unlike
            // Insert, which sets it to 0; output parameter values are populated once it returns.
            AdoNetDb.GetOne("spBeginProcessAuditData", parameters, CommandType.StoredProcedure);

            // When the procedure returns no id, IdProcess keeps whatever value it held before the
            // call, and a later Complete call sends that value.
            if (parameters[0].Value != DBNull.Value)
                process.IdProcess = Convert.ToInt32(parameters[0].Value);

            // Index 6 is @LastExecutionDate; a DBNull result likewise leaves LastExecutionDate
            // unchanged.
            if (parameters[6].Value != DBNull.Value)
                process.LastExecutionDate = Convert.ToDateTime(parameters[6].Value);
        }

        /// <summary>
        /// Sends the id set by BeginProcessAuditData with the final status and message to
        /// spCompleteProcessAuditData; nothing is read back.
        /// </summary>
        public void CompleteProcessAuditData(Processes process)
        {
            // @Status is declared with size 1, so the status is a single character, and @Message
            // is declared with size 2000.
            IDbDataParameter[] parameters =
            {
                AdoNetDb.CreateParameter("@IdProcess", DbType.Int32, 4, ParameterDirection.Input, true, 0, 0, null,
                                         DataRowVersion.Default, process.IdProcess),
                AdoNetDb.CreateParameter("@Status", DbType.String, 1, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.Status),
                AdoNetDb.CreateParameter("@Message", DbType.String, 2000, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.ProcessMessage)
            };

            // The three-argument Insert runs ExecuteNonQuery with CommandTimeout set to 0, which
            // in ADO.NET means waiting without a time limit, and discards the affected row count.
            AdoNetDb.Insert("spCompleteProcessAuditData", parameters, CommandType.StoredProcedure);
        }
        #endregion

        #region CleanData Process
        /// <summary>
        /// Same parameter layout and read-back as BeginProcessAuditData, aimed at
        /// spBeginProcessCleanData; the array is a separate copy, so editing one method does not
        /// change the other.
        /// </summary>
        public void BeginProcessCleanData(Processes process)
        {
            IDbDataParameter[] parameters =
            {
                AdoNetDb.CreateParameter("@IdProcess", DbType.Int32, 4, ParameterDirection.Output, true, 0, 0, null,
                                         DataRowVersion.Default, null),
                AdoNetDb.CreateParameter("@Site", DbType.String, 100, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.Site),
                AdoNetDb.CreateParameter("@ExecutionDate", DbType.DateTime, 8, ParameterDirection.Input, false, 0, 0,
                                         null,
                                         DataRowVersion.Default, process.ExecutionDate),
                AdoNetDb.CreateParameter("@Status", DbType.String, 1, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.Status),
                AdoNetDb.CreateParameter("@Message", DbType.String, 2000, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.ProcessMessage),
                AdoNetDb.CreateParameter("@ExportedToOLAP", DbType.Boolean, 2, ParameterDirection.Input, false, 0, 0,
                                         null, DataRowVersion.Default, process.ExportedToOlap),
                AdoNetDb.CreateParameter("@LastExecutionDate", DbType.DateTime, 8, ParameterDirection.Output, false, 0,
                                         0,
                                         null, DataRowVersion.Default, null)
            };

            // Executed through GetOne, so no CommandTimeout is set here either.
            AdoNetDb.GetOne("spBeginProcessCleanData", parameters, CommandType.StoredProcedure);

            // Index 0 is @IdProcess; DBNull leaves the previous id in place.
            if (parameters[0].Value != DBNull.Value)
                process.IdProcess = Convert.ToInt32(parameters[0].Value);

            // Index 6 is @LastExecutionDate, read the same way.
            if (parameters[6].Value != DBNull.Value)
                process.LastExecutionDate = Convert.ToDateTime(parameters[6].Value);
        }

        /// <summary>
        /// Counterpart of BeginProcessCleanData: sends process.IdProcess with status and message to
        /// spCompleteProcessCleanData.
        /// </summary>
        public void CompleteProcessCleanData(Processes process)
        {
            IDbDataParameter[] parameters =
            {
                AdoNetDb.CreateParameter("@IdProcess", DbType.Int32, 4, ParameterDirection.Input, true, 0, 0, null,
                                         DataRowVersion.Default, process.IdProcess),
                AdoNetDb.CreateParameter("@Status", DbType.String, 1, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.Status),
                AdoNetDb.CreateParameter("@Message", DbType.String, 2000, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, process.ProcessMessage)
            };

            // Runs with no command time limit, like the other Insert-based calls.
            AdoNetDb.Insert("spCompleteProcessCleanData", parameters, CommandType.StoredProcedure);
        }
        #endregion

        #region Access Methods
        /// <summary>
        /// Writes one audit entry through spiAuditData; data.IdProcess is sent as a plain input and
        /// is not checked against any process here.
        /// </summary>
        public void InsertAuditData(AuditData data)
        {
            // Fifteen inputs in the procedure's order. @EventData is the only AnsiString
            // (non-Unicode) parameter, declared with size 8000, while other text goes as Unicode
            // String; @UserId is sent as Int32 here. Null property values become DBNull through
            // CreateParameter.
            IDbDataParameter[] parameters =
            {
                AdoNetDb.CreateParameter("@SiteId", DbType.String, 36, ParameterDirection.Input, true, 0, 0, null,
                                         DataRowVersion.Default, data.SiteId),
                AdoNetDb.CreateParameter("@ItemId", DbType.String, 36, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, data.ItemId),
                AdoNetDb.CreateParameter("@ItemType", DbType.String, 10, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, data.ItemType),
                AdoNetDb.CreateParameter("@UserId", DbType.Int32, 4, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default,
                                         data.UserId),
                AdoNetDb.CreateParameter("@MachineName", DbType.String, 128, ParameterDirection.Input, false, 0, 0,
                                         null,
                                         DataRowVersion.Default, data.MachineName),
                AdoNetDb.CreateParameter("@MachineIp", DbType.String, 20, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, data.MachineIp),
                AdoNetDb.CreateParameter("@DocLocation", DbType.String, 260, ParameterDirection.Input, false, 0, 0,
                                         null,
                                         DataRowVersion.Default, data.DocLocation),
                AdoNetDb.CreateParameter("@LocationType", DbType.String, 15, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, data.LocationType),
                AdoNetDb.CreateParameter("@Occurred", DbType.DateTime, 8, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default,
                                         data.Occurred),
                AdoNetDb.CreateParameter("@Event", DbType.String, 15, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, data.Event),
                AdoNetDb.CreateParameter("@EventName", DbType.String, 128, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, data.EventName),
                AdoNetDb.CreateParameter("@EventSource", DbType.String, 12, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, data.EventSource),
                AdoNetDb.CreateParameter("@SourceName", DbType.String, 256, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, data.SourceName),
                AdoNetDb.CreateParameter("@EventData", DbType.AnsiString, 8000, ParameterDirection.Input, false, 0, 0,
                                         null, DataRowVersion.Default, data.EventData),
                AdoNetDb.CreateParameter("@IdProcess", DbType.Int32, 4, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default,
                                         data.IdProcess)
            };

            // No id is requested, so the call returns nothing and the row count is discarded.
            AdoNetDb.Insert("spiAuditData", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Writes an item record through spiItem with the item id, site id and name.
        /// </summary>
        public void InsertItem(Items item)
        {
            IDbDataParameter[] parameters =
            {
                AdoNetDb.CreateParameter("@ItemId", DbType.String, 36, ParameterDirection.Input, true, 0, 0, null,
                                         DataRowVersion.Default, item.ItemId),
                AdoNetDb.CreateParameter("@SiteId", DbType.String, 36, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, item.SiteId),
                AdoNetDb.CreateParameter("@ItemName", DbType.String, 100, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, item.ItemName)
            };

            AdoNetDb.Insert("spiItem", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Writes a site record through spiSite from its id and name.
        /// </summary>
        public void InsertSite(Sites site)
        {
            IDbDataParameter[] parameters =
            {
                AdoNetDb.CreateParameter("@SiteId", DbType.String, 36, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, site.SiteId),
                AdoNetDb.CreateParameter("@SiteName", DbType.String, 250, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, site.SiteName)
            };

            AdoNetDb.Insert("spiSite", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Writes a user record through spiUser.
        /// </summary>
        public void InsertUser(Users user)
        {
            // Unlike InsertAuditData, @UserId is declared here as a String of size 36, so the user
            // id is passed as text.
            IDbDataParameter[] parameters =
            {
                AdoNetDb.CreateParameter("@UserId", DbType.String, 36, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, user.UserId),
                AdoNetDb.CreateParameter("@SiteId", DbType.String, 36, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, user.SiteId),
                AdoNetDb.CreateParameter("@LoginName", DbType.String, 50, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, user.LoginName),
                AdoNetDb.CreateParameter("@Name", DbType.String, 100, ParameterDirection.Input, false, 0, 0, null,
                                         DataRowVersion.Default, user.Name)
            };

            AdoNetDb.Insert("spiUser", parameters, CommandType.StoredProcedure);
        }
        #endregion

        #region Cleaning methods
        /// <summary>
        /// Runs spCleanData with no parameters; the null array skips AddRange, and the call has no
        /// time limit because it goes through Insert.
        /// </summary>
        public void CleanData()
        {
            AdoNetDb.Insert("spCleanData", null, CommandType.StoredProcedure);
        }
        #endregion

        #endregion
    }
}
