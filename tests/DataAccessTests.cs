/*
 * One Processes row goes through insert, update, read by row and by reader, and delete with the
 * AdoNetDb helpers; then Escape's rules are checked.
 */
using System.Data;
using System.Data.Common;
using LANLETRA.AuditLogRetention.DataAccess.Bases;
using Xunit;

namespace LANLETRA.AuditLogRetention.Tests
{
    /// <summary>
    /// The data access helpers against the configured database.
    /// </summary>
    public class DataAccessTests
    {
        [Fact]
        public void TheHelpersWriteAndReadTheConfiguredDatabase()
        {
            // Escape yields a quoted SQL literal, so the value goes straight into the statements.
            string site = AdoNetDb.Escape(Harness.NewSiteUrl());
            // The trailing SELECT LAST_INSERT_ID() supplies the new IdProcess that Insert returns
            // here.
            int id = AdoNetDb.Insert("INSERT INTO Processes (ProcessType, Site, ExecutionDate, Status, ExportedToOLAP) VALUES ('A', "
                + site + ", NOW(), 'P', 0); SELECT LAST_INSERT_ID();", null, CommandType.Text, true);
            string select = "SELECT Site, Status FROM Processes WHERE IdProcess = " + id;

            Assert.Equal(1, AdoNetDb.Update("UPDATE Processes SET Status = 'S' WHERE IdProcess = " + id, null, CommandType.Text));
            Assert.Equal("S", AdoNetDb.GetDataRow(select, null, CommandType.Text)["Status"]);
            using (IDataReader reader = AdoNetDb.GetDataReader(select, null, CommandType.Text))
            {
                Assert.True(reader.Read());
                // The column holds the unquoted text, so it is escaped again to compare with site.
                Assert.Equal(site, AdoNetDb.Escape(reader.GetString(0)));
            }
            Assert.Equal(1, AdoNetDb.Delete("DELETE FROM Processes WHERE IdProcess = " + id, null, CommandType.Text));
            // After the delete no row matches, and GetDataRow gives null.
            Assert.Null(AdoNetDb.GetDataRow(select, null, CommandType.Text));
            using (DbTransaction transaction = AdoNetDb.CreateTransaction())
            {
                Assert.Equal(ConnectionState.Open, transaction.Connection.State);
            }
        }

        [Fact]
        public void EscapeQuotesTrimsAndCutsToTheMaximumLength()
        {
            Assert.Equal("NULL", AdoNetDb.Escape(""));
            Assert.Equal("'O''Brien'", AdoNetDb.Escape(" O'Brien "));
            // A maximum of 5 cuts abcdefgh to abcde before quoting; empty and null input both give
            // the unquoted NULL.
            Assert.Equal("'abcde'", AdoNetDb.Escape("abcdefgh", 5));
            Assert.Equal("NULL", AdoNetDb.Escape(null, 5));
        }
    }
}
