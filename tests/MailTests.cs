/*
 * Runs jobs of AuditLogService against an empty site file and reads what the Harness SMTP listener
 * received, picking mails by the test's URL so that other tests' mails are ignored. Two tests
 * change the cached notification settings and put them back in finally.
 */
using System;
using System.Configuration;
using LANLETRA.AuditLogRetention.Business.Implementations;
using LANLETRA.AuditLogRetention.Utilities.CustomConfigurations;
using Xunit;

namespace LANLETRA.AuditLogRetention.Tests
{
    /// <summary>
    /// The outcome of each job mailed from its template to the SMTP listener of the test config.
    /// </summary>
    public class MailTests
    {
        private readonly string _url = Harness.NewSiteUrl();

        public MailTests()
        {
            // The site has no lists, users or entries, so a backup of * stores nothing yet
            // succeeds.
            Harness.WriteSite(_url, Guid.NewGuid());
        }

        [Fact]
        public void ASuccessfulBackupMailsEveryAddressTheFilledSuccessTemplate()
        {
            Harness.Call(new AuditLogService { Path = _url, List = "*", Language = "en" }, "ExecuteLogBackup");

            string mail = Assert.Single(Harness.MailsAbout(_url));
            // Both addresses of the test config receive the one mail.
            Assert.Contains("RCPT TO:<administrator@localhost>", mail);
            Assert.Contains("RCPT TO:<auditor@localhost>", mail);
            Assert.Contains("Subject: Audit Log Retention - The audit data backup succeeded", mail);
            object id = Harness.LastProcess(_url, "IdProcess");
            DateTime date = (DateTime)Harness.LastProcess(_url, "ExecutionDate");
            Assert.Contains(string.Format("The audit data backup of {0}/* succeeded.", _url), mail);
            // The body repeats the Processes row: its id, its execution date to the minute, status
            // S and an empty message.
            Assert.Contains(string.Format("Process: {0}<br />Execution date: {1:yyyy-MM-dd HH:mm}<br />Status: S<br />Message: </p>", id, date), mail);
        }

        [Fact]
        public void AMailThatCannotBeSentLeavesTheSuccessfulBackupAndCleanSucceeded()
        {
            // GetSection hands back the same cached section object that the job reads, so the
            // change reaches the job.
            NotificationSettingsElement notification = ((MonitorSettingsSection)ConfigurationManager.GetSection("monitorSettingsGroup/monitorSettings")).Notification;
            string server = notification.SmtpServer;
            // The .invalid top-level domain never resolves, so sending fails; the asserts below
            // show that both jobs still end with status S.
            notification.SmtpServer = "mail.invalid";
            try
            {
                AuditLogService service = new AuditLogService { Path = _url, List = "*", Language = "en" };
                Harness.Call(service, "ExecuteLogBackup");
                Assert.Equal("S", Harness.LastProcess(_url, "Status"));
                Harness.Call(service, "ExecuteLogCleanData");
                Assert.Equal("S", Harness.LastProcess(_url, "Status"));
            }
            finally
            {
                notification.SmtpServer = server;
            }
        }

        [Fact]
        public void AFailedRunMailsTheFailureTemplateOfTheFallbackLanguageUnlessFailureEmailIsOff()
        {
            // The English subject asserted below shows that en-GB got the fallback language's
            // failure template.
            AuditLogService service = new AuditLogService { Path = _url, List = "Nope", Language = "en-GB" };
            Harness.Call(service, "ExecuteLogBackup");

            string mail = Assert.Single(Harness.MailsAbout(_url));
            Assert.Contains("Subject: Audit Log Retention - The audit data backup failed", mail);
            // The message is the stub's exception text behind an Error: prefix.
            Assert.Contains("Status: F<br />Message: Error: List 'Nope' does not exist.", mail);

            NotificationSettingsElement notification = ((MonitorSettingsSection)ConfigurationManager.GetSection("monitorSettingsGroup/monitorSettings")).Notification;
            notification.FailureEmail = false;
            try
            {
                Harness.Call(service, "ExecuteLogBackup");
            }
            finally
            {
                notification.FailureEmail = true;
            }
            // Still one mail: with FailureEmail off, the second failed run mails nothing.
            Assert.Single(Harness.MailsAbout(_url));
        }
    }
}
