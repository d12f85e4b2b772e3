using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using LANLETRA.AuditLogRetention.DataAccess.Bases;
using Xunit;

// The tests share one database, and the clean job empties its audit data.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANLETRA.AuditLogRetention.Tests
{
    /// <summary>
    /// What the tests share: site files for the SharePoint stand-in, the jobs run as the workers run them, the
    /// database, the local event log folder and a small SMTP listener on the port of the test config.
    /// </summary>
    public static class Harness
    {
        public static readonly string EventLogFolder = Path.Combine(Path.GetTempPath(), "auditlogretention-tests-eventlog");
        private static readonly List<string> Mails = new List<string>();

        static Harness()
        {
            // Puts event log entries in files under this folder, which ServiceTests reads; it is
            // set in the static constructor, before any test uses Harness.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
            // Port 2525 must match the SMTP port of the test config; binding fails if another
            // process holds it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 2525);
            listener.Start();
            // Background, so it does not keep the test process alive; connections are served one
            // at a time.
            new Thread(() => { while (true) Receive(listener.AcceptTcpClient()); }) { IsBackground = true }.Start();
        }

        public static string NewSiteUrl()
        {
            // A fresh path per test keeps site files and Processes rows apart, since rows are
            // matched by URL prefix.
            return "http://localhost/site-" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Writes the site file that the SharePoint stand-in reads for this URL.
        /// </summary>
        public static void WriteSite(string url, Guid siteId, params XElement[] content)
        {
            new XElement("site", new XAttribute("id", siteId), content).Save(new Uri(url).AbsolutePath.TrimStart('/') + ".xml");
        }

        public static XElement Entry(string list, Guid itemId, int userId, DateTime occurred)
        {
            // XAttribute writes a DateTime in round-trip form, so a local time carries its offset
            // and the stub's UTC reading converts it.
            return new XElement("entry", new XAttribute("list", list), new XAttribute("itemId", itemId),
                new XAttribute("itemType", "Document"), new XAttribute("userId", userId), new XAttribute("machineName", "PC-1"),
                new XAttribute("machineIp", "10.0.0.1"), new XAttribute("docLocation", list + "/doc"),
                new XAttribute("locationType", "Url"), new XAttribute("occurred", occurred), new XAttribute("event", "View"),
                new XAttribute("eventName", ""), new XAttribute("eventSource", "SharePoint"), new XAttribute("sourceName", ""),
                new XAttribute("eventData", "<data/>"));
        }

        /// <summary>
        /// Calls a private method, such as a job that a worker runs when the schedule comes.
        /// </summary>
        public static void Call(object target, string method, params object[] args)
        {
            // Only non-public instance methods are found; an exception thrown by the job reaches
            // the caller wrapped in TargetInvocationException.
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        public static object Scalar(string sql)
        {
            return AdoNetDb.GetScalar(sql, null, CommandType.Text);
        }

        /// <summary>
        /// A column of the site's last process (a backup's site names its list too).
        /// </summary>
        public static object LastProcess(string url, string column)
        {
            return Scalar("SELECT " + column + " FROM Processes WHERE Site LIKE '" + url + "%' ORDER BY IdProcess DESC LIMIT 1");
        }

        /// <summary>
        /// The mails received that name this text: recipients, headers and decoded body.
        /// </summary>
        public static List<string> MailsAbout(string text)
        {
            lock (Mails)
            {
                return Mails.Where(mail => mail.Contains(text)).ToList();
            }
        }

        private static void Receive(TcpClient client)
        {
            using (client)
            {
                StreamReader reader = new StreamReader(client.GetStream());
                StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                StringBuilder recipients = new StringBuilder();
                writer.WriteLine("220 localhost");
                // Answers 250 to every command; DATA gets 354 first, then 250 once the lone "."
                // line arrives.
                for (string line = reader.ReadLine(); line != null && line != "QUIT"; line = reader.ReadLine())
                {
                    if (line.StartsWith("RCPT TO:"))
                    {
                        recipients.AppendLine(line);
                    }
                    else if (line == "DATA")
                    {
                        writer.WriteLine("354 end with .");
                        List<string> data = new List<string>();
                        for (line = reader.ReadLine(); line != "."; line = reader.ReadLine())
                        {
                            data.Add(line);
                        }
                        // A blank line ends the headers; base64 body lines are joined without
                        // separators before decoding.
                        int blank = data.IndexOf("");
                        string headers = string.Join("\n", data.Take(blank));
                        string body = string.Concat(data.Skip(blank + 1));
                        if (headers.Contains("Content-Transfer-Encoding: base64"))
                        {
                            body = Encoding.UTF8.GetString(Convert.FromBase64String(body));
                        }
                        lock (Mails)
                        {
                            Mails.Add(recipients + headers + "\n" + body);
                        }
                    }
                    writer.WriteLine("250 OK");
                }
                writer.WriteLine("221 Bye");
            }
        }
    }
}
