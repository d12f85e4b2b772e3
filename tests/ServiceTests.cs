/*
 * Drives the service as the program does, calling OnStart and OnStop by reflection and polling the
 * database in between, then checks the shipped config file and the event log entries. The event
 * log is Mono's local one, which Harness points at a temporary folder through MONO_EVENTLOG_TYPE.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using LANLETRA.AuditLogRetention.Business.Implementations;
using LANLETRA.AuditLogRetention.Utilities.CustomConfigurations;
using Xunit;

namespace LANLETRA.AuditLogRetention.Tests
{
    /// <summary>
    /// The service as the program starts it, its settings and its event log.
    /// </summary>
    public class ServiceTests
    {
        [Fact]
        public void TheServiceStoresTheConfiguredListsWithinItsFirstIntervalAndStops()
        {
            // The test config: site http://localhost/start-site, lists Documents and Tasks, every minute.
            Guid siteId = Guid.NewGuid();
            // The Other entry belongs to no configured list, so two rows are the target; a new
            // site id keeps earlier runs on this fixed URL out of the count.
            Harness.WriteSite("http://localhost/start-site", siteId,
                new XElement("list", new XAttribute("title", "Documents")), new XElement("list", new XAttribute("title", "Tasks")),
                Harness.Entry("Documents", Guid.NewGuid(), 1, DateTime.Now), Harness.Entry("Tasks", Guid.NewGuid(), 1, DateTime.Now),
                Harness.Entry("Other", Guid.NewGuid(), 1, DateTime.Now));
            string count = "SELECT COUNT(*) FROM AuditData WHERE SiteId = '" + siteId + "'";

            AuditLogRetentionService service = new AuditLogRetentionService();
            // The string array is wrapped so that Invoke gets it as OnStart's single argument
            // instead of as the argument list.
            Harness.Call(service, "OnStart", new object[] { new string[0] });
            // Polls once a second for up to 100 seconds, enough for the first one-minute interval
            // to pass.
            for (int second = 0; second < 100 && Convert.ToInt32(Harness.Scalar(count)) < 2; second++)
            {
                Thread.Sleep(1000);
            }
            Harness.Call(service, "OnStop");

            // The value is 2L because MySQL's COUNT gives a 64-bit value; exactly two means no
            // entry was stored twice.
            Assert.Equal(2L, Harness.Scalar(count));
            List<AuditLogService> workers = (List<AuditLogService>)typeof(AuditLogRetentionService)
                .GetField("_services", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            // One backup worker for each configured list in config order, then the site's clean
            // worker with no list; OnStop cleared Continue on each of them.
            Assert.Equal(new[] { "Documents", "Tasks", null }, workers.Select(worker => worker.List));
            Assert.All(workers, worker => Assert.False(worker.Continue));
        }

        [Fact]
        public void TheShippedSettingsAreReadAsTheServiceReadsThem()
        {
            // Shipped.config is opened through a file map, apart from the test config that the
            // service reads.
            Configuration shipped = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = "Shipped.config" }, ConfigurationUserLevel.None);
            MonitorSettingsSection config = (MonitorSettingsSection)shipped.GetSection("monitorSettingsGroup/monitorSettings");

            Assert.Equal(ExecutionSettingsElement.Intervals.Eachtime, config.Execution.IntervalType);
            Assert.Equal("02:00", Assert.Single(config.Execution.Times.Cast<TimeElement>()).Time);
            SiteSettingsElement site = Assert.Single(config.SitesSettings.Cast<SiteSettingsElement>());
            Assert.Equal("http://localhost/stubs/Microsoft.SharePoint/example-site", site.Path);
            Assert.Equal("*", Assert.Single(site.Lists.Cast<ListElement>()).List);
            Assert.Equal("administrator@localhost", Assert.Single(config.Notification.Emails.Cast<EmailElement>()).Email);
        }

        [Fact]
        public void EntriesLandInTheEventLogWithTheirSourceAndType()
        {
            string url = Harness.NewSiteUrl();
            AuditLogService service = new AuditLogService { Path = url, List = "*" };
            service.Start(); // Continue is false: it writes its first entry and ends.
            service.HandleException(new Exception("Broken " + url));

            string[] entries = Directory.GetFiles(Path.Combine(Harness.EventLogFolder, "Application"), "*.log").Select(File.ReadAllText).ToArray();
            // In EventLogEntryType, 4 is Information and 1 is Error; the service and its business
            // part log under separate sources.
            Assert.Contains(entries, entry => entry.Contains("EntryType: 4") && entry.Contains("Source: AuditLogRetention")
                && entry.Contains("Working on Backup Audit Log - " + url + "/*."));
            Assert.Contains(entries, entry => entry.Contains("EntryType: 1") && entry.Contains("Source: AuditLogRetention Business")
                && entry.Contains("Broken " + url));
        }
    }
}
