/*
 * Runs the service's private backup and clean jobs through Harness.Call against a site file
 * written for each test, then checks the rows they leave in the shared database. Each test object
 * has its own URL and site id, and Stored adds the site id filter, so other tests' rows are not
 * counted; the clean test alone counts all audit data.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using LANLETRA.AuditLogRetention.Business.Implementations;
using Xunit;

namespace LANLETRA.AuditLogRetention.Tests
{
    /// <summary>
    /// The audit log backup and the history clean, run as the service's workers run them, against MariaDB.
    /// </summary>
    public class BackupTests
    {
        private readonly string _url = Harness.NewSiteUrl();
        private readonly Guid _siteId = Guid.NewGuid();
        private readonly Guid _report = Guid.NewGuid();
        private readonly Guid _task = Guid.NewGuid();
        private readonly XElement[] _entries;

        public BackupTests()
        {
            DateTime yesterday = DateTime.Now.AddDays(-1);
            // Three entries dated yesterday: user 1 on the report and on the task, and user 7 on
            // an item that no list holds.
            _entries = new[]
            {
                Harness.Entry("Documents", _report, 1, yesterday),
                Harness.Entry("Tasks", _task, 1, yesterday),
                Harness.Entry("Tasks", Guid.NewGuid(), 7, yesterday)
            };
        }

        private void WriteSite(params XElement[] entries)
        {
            Harness.WriteSite(_url, _siteId, new[]
            {
                new XElement("user", new XAttribute("id", 1), new XAttribute("loginName", "LANLETRA\\ana"), new XAttribute("name", "Ana")),
                new XElement("list", new XAttribute("title", "Documents"),
                    new XElement("item", new XAttribute("id", _report), new XAttribute("name", "Report.docx"))),
                new XElement("list", new XAttribute("title", "Tasks"),
                    new XElement("item", new XAttribute("id", _task), new XAttribute("name", "Review")))
            }.Concat(entries).ToArray());
        }

        private void Run(string list, string job = "ExecuteLogBackup")
        {
            Harness.Call(new AuditLogService { Path = _url, List = list, Language = "en" }, job);
        }

        /// <summary>
        /// The SQL must end in a WHERE clause because the site filter is added with AND, hence the
        /// WHERE 1 = 1 that callers pass.
        /// </summary>
        private object Stored(string sql)
        {
            return Harness.Scalar(sql + " AND SiteId = '" + _siteId + "'");
        }

        private int AuditRows()
        {
            return Convert.ToInt32(Stored("SELECT COUNT(*) FROM AuditData WHERE 1 = 1"));
        }

        [Fact]
        public void BackupStoresTheSiteEntriesThenOnlyNewerOnes()
        {
            WriteSite(_entries);
            Run("*");

            Assert.Equal("S", Harness.LastProcess(_url, "Status"));
            Assert.Equal(3, AuditRows());
            Assert.Equal(_url, Stored("SELECT SiteName FROM Sites WHERE 1 = 1"));
            Assert.Equal("Report.docx", Stored("SELECT ItemName FROM Items WHERE ItemId = '" + _report + "'"));
            // The third entry's item and user 7 appear in no list or user element, so each is
            // stored with 'Missing Name' in place of its name.
            Assert.Equal(1L, Stored("SELECT COUNT(*) FROM Items WHERE ItemName = 'Missing Name'"));
            Assert.Equal("Ana", Stored("SELECT Name FROM Users WHERE UserId = 1"));
            Assert.Equal("Missing Name", Stored("SELECT LoginName FROM Users WHERE UserId = 7"));

            // The same three entries plus one dated now give four rows in all, so the second run
            // adds only the new entry and stores nothing the first run stored.
            WriteSite(_entries.Concat(new[] { Harness.Entry("Documents", _report, 1, DateTime.Now) }).ToArray());
            Run("*");

            Assert.Equal("S", Harness.LastProcess(_url, "Status"));
            Assert.Equal(4, AuditRows());
        }

        [Fact]
        public void AnEntryOfAMinuteAgoIsStoredOnAServerBehindUtc()
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            // Etc/GMT+5 is five hours behind UTC, the POSIX sign being inverted; clearing the
            // cache makes TimeZoneInfo.Local read the new zone, and the finally restores both.
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5");
            TimeZoneInfo.ClearCachedData();
            try
            {
                // A UTC time one minute back reads almost five hours ahead of this server's local
                // clock; the test expects the entry to be stored all the same.
                WriteSite(Harness.Entry("Documents", _report, 1, DateTime.UtcNow.AddMinutes(-1)));
                Run("*");
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }

            Assert.Equal(1, AuditRows());
        }

        [Fact]
        public void ASingleListStoresOnlyThatListsEntries()
        {
            WriteSite(_entries);
            Run("Tasks");

            Assert.Equal("S", Harness.LastProcess(_url, "Status"));
            // Only the two Tasks entries are stored, user 7's among them.
            Assert.Equal(2, AuditRows());
        }

        [Fact]
        public void AnUnknownListEndsTheProcessWithFailureAndStoresNothing()
        {
            WriteSite(_entries);
            Run("Nope");

            Assert.Equal("F", Harness.LastProcess(_url, "Status"));
            Assert.Contains("List 'Nope' does not exist", (string)Harness.LastProcess(_url, "Message"));
            // The stub's ArgumentException text ends up in the process message, and the failed run
            // leaves no audit rows.
            Assert.Equal(0, AuditRows());
        }

        [Fact]
        public void CleanRemovesTheStoredAuditData()
        {
            WriteSite(_entries);
            Run("*");
            Assert.Equal(3, AuditRows());

            Run("*", "ExecuteLogCleanData");

            Assert.Equal("S", Harness.LastProcess(_url, "Status"));
            // The count has no site filter: after the clean job the table holds no rows at all,
            // from any site.
            Assert.Equal(0L, Harness.Scalar("SELECT COUNT(*) FROM AuditData"));
        }
    }
}
