/*
 * Runs two polling loops against a SharePoint site: one copies audit entries into a store through
 * IAuditLogDao, the other periodically triggers that store's data cleanup. Start wakes on a
 * configured interval or at listed clock times and calls ExecuteLogBackup. StartClean sleeps a day
 * at a time and calls ExecuteLogCleanData once a day counter reaches the configured history days.
 * Both loops share the Continue flag, which Stop clears, and both use Path, List and Language,
 * which must be set first. Each run records a Processes entry as "P", then "S" or "F", and mails
 * the outcome through SendEmail, which picks an HTML template by language via GetFile.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LANLETRA.AuditLogRetention.Business.Entities;
using LANLETRA.AuditLogRetention.Business.Interfaces;
using System.Threading;
using LANLETRA.AuditLogRetention.Utilities.Exceptions;
using LANLETRA.AuditLogRetention.DataAccess;
using LANLETRA.AuditLogRetention.DataAccess.Interfaces;
using System.Configuration;
using Microsoft.SharePoint;
using LANLETRA.AuditLogRetention.Utilities.CustomConfigurations;
using LANLETRA.AuditLogRetention.Business.Utility;

namespace LANLETRA.AuditLogRetention.Business.Implementations
{
    public  class AuditLogService : Bases.Base, IService
    {
        /// <summary>
        /// Loop flag checked at the top of each pass in Start and StartClean. It must be true
        /// before either is called, or they return at once. Clearing it stops a loop only after the
        /// current sleep and run finish.
        /// </summary>
        public bool Continue { get; set; }
        /// <summary>
        /// Site URL. Each run parses it as a Uri first, so a malformed value fails that run. It is
        /// also opened as the SPSite and written into the process record.
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Title of a list in the opened web to restrict the audit query to, or "*" to leave the
        /// query unrestricted.
        /// </summary>
        public string List { get; set; }
        /// <summary>
        /// Culture name such as "es" or "es-ES" used to choose the mail template and its read
        /// encoding. GetEmailBody takes its first two characters, so it needs at least two.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Start service.
        /// </summary>
        public void Start()
        {
            // ExecuteLogBackup handles its own errors, so this mostly catches configuration
            // failures. Any exception reaching here ends the loop for good.
            try
            {
                ExceptionHandler.HandleInformation(string.Format("Working on Backup Audit Log - {0}/{1}.", Path, List), "AuditLogRetention");
                while (Continue)
                {

                    // Re-read on every pass. If the section is missing, the cast yields null and
                    // the next access throws, ending the loop.
                    MonitorSettingsSection config = (MonitorSettingsSection)ConfigurationManager.GetSection("monitorSettingsGroup/monitorSettings");
                    // One-minute default, used by the Followingtimes mode so each configured clock
                    // time is checked about once a minute.
                    int min = 1;
                    if (config.Execution.IntervalType == ExecutionSettingsElement.Intervals.Eachtime)
                    {
                        min = config.Execution.Minutes;
                    }

                    // Minutes to milliseconds: for example, 15 minutes gives 900000 ms.
                    int tiempo = min * 60000;
                    Thread.Sleep(tiempo);

                    bool run = false;
                    // Compared as a 24-hour "HH:mm" string, so configured times must use exactly
                    // this form, such as "02:30".
                    string hour = System.DateTime.Now.ToString("HH:mm");
                    if (config.Execution.IntervalType == ExecutionSettingsElement.Intervals.Followingtimes)
                    {
                        foreach (TimeElement time in config.Execution.Times)
                        {
                            if (time.Time == hour)
                            {
                                run = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Eachtime, or any interval type other than Followingtimes, runs a backup
                        // after every sleep.
                        run = true;
                    }
                    if (run)
                    {
                        ExecuteLogBackup();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "ServiceStart");
            }
        }

        /// <summary>
        /// Counts the daily sleeps StartClean has completed since the last cleanup; it is reset to
        /// zero after each cleanup.
        /// </summary>
        int _days = 0;
        public void StartClean()
        {
            try
            {
                while (Continue)
                {
                    MonitorSettingsSection config = (MonitorSettingsSection)ConfigurationManager.GetSection("monitorSettingsGroup/monitorSettings");
                    // Fixed one-day wait: 1440 minutes × 60000 gives 86400000 ms.
                    int min = 1440;

                    int tiempo = min * 60000;
                    Thread.Sleep(tiempo);
                    // The counter advances even when CleanHistory is off.
                    _days++;
                    if (config.Monitor.CleanHistory)
                    {
                        // Exact equality: with HistoryDays 7, cleanup runs on day 7, 14 and so on
                        // after start. A value of zero or below never matches.
                        if (config.Monitor.HistoryDays == _days)
                        {
                            ExecuteLogCleanData();
                            _days = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "ServiceStartClean");
            }
        }

        /// <summary>
        /// Stop monitor.
        /// </summary>
        public void Stop()
        {
            // Only clears the flag. Each loop sees it after its current sleep, which for
            // StartClean can be up to a day.
            this.Continue = false;
        }


        /// <summary>
        /// Records a process row, copies each audit entry newer than the previous run into the
        /// store along with its site, item and user, then completes the row and mails the result.
        /// Any failure marks the row "F".
        /// </summary>
        private void ExecuteLogBackup()
        {
            Microsoft.SharePoint.SPSecurity.CodeToRunElevated elevatedCode = null;
            ExceptionHandler.HandleInformation("Executing process of Backup Audit Log...", "AuditLogRetention");
            IAuditLogDao dao = null;
            Processes process = null;
            try
            {
                // Built only to validate Path. An invalid URL throws here, before any process row
                // is written.
                Uri uri = new Uri(Path);

                process = new Processes();
                process.ExecutionDate = System.DateTime.Now;
                process.ExportedToOlap = false;
                // Path and List joined by a slash, so "*" appears literally when the whole site is
                // read.
                process.Site = string.Format("{0}/{1}", this.Path, this.List);
                process.Status = "P";
                process.ProcessMessage = "Processing...";

                dao = DataAccess.DataAccess.AuditLogDao;
                // The filter below reads process.LastExecutionDate, and the entities store
                // process.IdProcess. This method sets neither, so they come from this call or from
                // the entity's defaults.
                dao.BeginProcessAuditData(process);
                // Passed to RunWithElevatedPrivileges, which runs it under the application pool
                // identity, so reading the audit log does not depend on the caller's rights.
                elevatedCode = delegate
                {
                    // SPSite and SPWeb are disposed by the using blocks. OpenWeb with no argument
                    // opens the web at the URL given to the SPSite.
                    using (SPSite site = new SPSite(Path))
                    {
                        using (SPWeb web = site.OpenWeb())
                        {
                            SPAuditQuery query;
                            SPAuditEntryCollection data = null;
                            query = new SPAuditQuery(site);

                            if (this.List != "*")
                            {
                                // Indexing Lists by title throws if no list has that title, which
                                // sends the whole run to the failure path.
                                SPList list = web.Lists[this.List];
                                query.RestrictToList(list);
                            }
                            data = web.Audit.GetEntries(query);

                            if (data == null)
                            {
                                ExceptionHandler.HandleInformation("No data to process", "AuditLogRetention");
                            }
                            else
                            {
                                foreach (Microsoft.SharePoint.SPAuditEntry item in data)
                                {
                                    // Keeps entries in the window (LastExecutionDate,
                                    // ExecutionDate]. Occurred is converted to local time to match
                                    // DateTime.Now. An entry stamped exactly at the previous run's
                                    // time is not copied again.
                                    if (item.Occurred.ToLocalTime() > process.LastExecutionDate && item.Occurred.ToLocalTime() <= process.ExecutionDate)
                                    {
                                        Sites siteEntity = new Sites();
                                        siteEntity.SiteId = item.SiteId.ToString();
                                        // SiteName is always Path, not a name read from the entry.
                                        siteEntity.SiteName = Path;
                                        if (string.IsNullOrEmpty(siteEntity.SiteName))
                                        {
                                            siteEntity.SiteName = "Missing Name";
                                        }
                                        dao.InsertSite(siteEntity);

                                        Items itemEntity = new Items();
                                        itemEntity.ItemId = item.ItemId.ToString();
                                        itemEntity.ItemName = "Missing Name";
                                        // Searches every list in the web for the item's unique id
                                        // and stops at the first match. Lists where the lookup
                                        // throws are skipped, and if nothing matches the name
                                        // stays "Missing Name". This search runs once per copied
                                        // entry.
                                        foreach (SPList list in web.Lists)
                                        {
                                            try
                                            {
                                                Microsoft.SharePoint.SPListItem listItem = list.GetItemByUniqueId(item.ItemId);
                                                if (listItem != null)
                                                {
                                                    itemEntity.ItemName = listItem.Name;
                                                    break;
                                                }                                                

                                            }
                                            catch (Exception)
                                            {
                                            }
                                        }

                                        itemEntity.SiteId = item.SiteId.ToString();
                                        dao.InsertItem(itemEntity);

                                        Users userEntity = new Users();
                                        userEntity.SiteId = item.SiteId.ToString();
                                        userEntity.UserId = item.UserId;
                                        userEntity.LoginName = "Missing Name";
                                        userEntity.Name = "Missing Name";
                                        try
                                        {
                                            // GetByID throws for an id not among SiteUsers. The
                                            // exception is ignored and the placeholder names are
                                            // kept.
                                            Microsoft.SharePoint.SPUser userSp = web.SiteUsers.GetByID(item.UserId);
                                            userEntity.LoginName = userSp.LoginName;
                                            userEntity.Name = userSp.Name;
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        dao.InsertUser(userEntity);

                                        AuditData auditDataEntity = new AuditData();
                                        auditDataEntity.DocLocation = item.DocLocation;
                                        auditDataEntity.Event = item.Event.ToString();
                                        auditDataEntity.EventData = item.EventData;
                                        auditDataEntity.EventName = item.EventName;
                                        auditDataEntity.EventSource = item.EventSource.ToString();
                                        auditDataEntity.IdProcess = process.IdProcess;
                                        auditDataEntity.ItemId = item.ItemId.ToString();
                                        // ItemType is stored as its numeric enum value, while
                                        // Event, EventSource and LocationType are stored as names.
                                        auditDataEntity.ItemType = (int)item.ItemType;
                                        auditDataEntity.LocationType = item.LocationType.ToString();
                                        auditDataEntity.MachineIp = item.MachineIP;
                                        auditDataEntity.MachineName = item.MachineName;
                                        // Stored as returned by SharePoint, not converted to local
                                        // time as in the filter above.
                                        auditDataEntity.Occurred = item.Occurred;
                                        auditDataEntity.SiteId = item.SiteId.ToString();
                                        auditDataEntity.SourceName = item.SourceName;
                                        auditDataEntity.UserId = item.UserId;
                                        dao.InsertAuditData(auditDataEntity);

                                    }
                                }
                            }
                        }
                    }
                };
                // An exception inside the delegate surfaces here and sends the run to the failure
                // path. Rows inserted before it are not removed by this method.
                Microsoft.SharePoint.SPSecurity.RunWithElevatedPrivileges(elevatedCode);
                process.Status = "S";
                process.ProcessMessage = "";
                dao.CompleteProcessAuditData(process);
                // A mail failure is only logged; it does not turn a successful run into a failed
                // one.
                try
                {
                    SendEmail(0, process);
                }
                catch (Exception exMail)
                {
                    ExceptionHandler.HandleException(exMail, "AuditLogRetention");
                }
            }
            catch (Exception ex)
            { 
                ExceptionHandler.HandleException(ex, "AuditLogRetention");
                try
                {
                    // process is still null if the Uri check failed. A fresh one then carries only
                    // the failure status and message set here.
                    if (process == null)
                    {
                        process = new Processes();
                    }

                    if (dao == null)
                    {
                        dao = DataAccess.DataAccess.AuditLogDao;
                    }
     
                    process.Status = "F";
                    // Message and stack trace are stored together and also substituted into the
                    // failure mail body.
                    process.ProcessMessage = string.Format("Error: {0}-{1}", ex.Message, ex.StackTrace);
                    dao.CompleteProcessAuditData(process);
                    SendEmail(1, process);
                }
                catch (Exception ex2)
                {
                    ExceptionHandler.HandleException(ex2, "AuditLogRetention");
                }

            }
            // Logged after both success and a handled failure.
            ExceptionHandler.HandleInformation("Process of Backup Audit Log completed", "AuditLogRetention");

        }

        /// <summary>
        /// Same record-run-mail sequence as ExecuteLogBackup, but the work is a single
        /// dao.CleanData call and the recorded site is Path alone.
        /// </summary>
        private void ExecuteLogCleanData()
        {
            ExceptionHandler.HandleInformation("Executing process of Clean Audit Log...", "AuditLogRetention");
            IAuditLogDao dao = null;
            Processes process = null;
            try
            {
                // Validates Path as in ExecuteLogBackup; a bad URL fails before any process row is
                // begun.
                Uri uri = new Uri(Path);

                process = new Processes();
                process.ExecutionDate = System.DateTime.Now;
                process.ExportedToOlap = false;
                process.Site = this.Path;
                process.Status = "P";
                process.ProcessMessage = "Processing...";               

                dao = DataAccess.DataAccess.AuditLogDao;
                dao.BeginProcessCleanData(process);
                // Which rows are removed is decided by CleanData itself; no age, site or process
                // is passed.
                dao.CleanData();                             


                process.Status = "S";
                process.ProcessMessage = "";
                dao.CompleteProcessCleanData(process);
                try
                {
                    // Mail types 2 and 3 are the clean-data counterparts of backup types 0 and 1.
                    SendEmail(2, process);
                }
                catch (Exception exMail)
                {
                    ExceptionHandler.HandleException(exMail, "AuditLogRetention");
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(ex, "AuditLogRetention");
                try
                {
                    if(process == null)
                    {
                        process = new Processes();
                    }

                    if(dao == null)
                    {
                        dao = DataAccess.DataAccess.AuditLogDao;
                    }

                    process.Status = "F";
                    process.ProcessMessage = string.Format("Error: {0}-{1}", ex.Message, ex.StackTrace );
                    dao.CompleteProcessCleanData(process);
                    SendEmail(3, process);
                }
                catch (Exception ex2)
                {
                    ExceptionHandler.HandleException(ex2, "AuditLogRetention");
                }

            }
            ExceptionHandler.HandleInformation("Process of Clean Audit Log completed", "AuditLogRetention");

        }

        /// <summary>
        /// Maps types 0 to 3 to a template folder and sends only if the matching SuccessEmail or
        /// FailureEmail setting is on. Any other type sends nothing.
        /// </summary>
        private void SendEmail(int type, Processes process)
        {
            MonitorSettingsSection config = (MonitorSettingsSection)ConfigurationManager.GetSection("monitorSettingsGroup/monitorSettings");
            // Starts as the templates root directory and becomes the full template path once a
            // case matches.
            string file = config.Notification.Templates;
            bool send = false;

            StringBuilder mailsTo = new StringBuilder("");
            foreach (EmailElement emailTo in config.Notification.Emails)
            {
                // Each recipient gets a trailing semicolon, giving for example "a;b;". SendMail
                // splits on ";" and drops the empty pieces.
                mailsTo.Append(string.Format("{0};", emailTo.Email));
            }
            switch (type)
            {
                case 0: //BackupSuccess
                    if (config.Notification.SuccessEmail)
                    {
                        file = GetFile(file, this.Language, config.Notification.DefaultLanguage, "AuditDataSuccess");
                        send = true;
                    }
                    break;

                case 1: //BackupFailure
                    if (config.Notification.FailureEmail)
                    {
                        file = GetFile(file, this.Language, config.Notification.DefaultLanguage, "AuditDataFailure");
                        send = true;
                    }
                    break;

                case 2: //CleanSuccess
                    if (config.Notification.SuccessEmail)
                    {
                        file = GetFile(file, this.Language, config.Notification.DefaultLanguage, "CleanDataSuccess");
                        send = true;
                    }
                    break;

                case 3: //CleanFailure
                    if (config.Notification.FailureEmail)
                    {
                        file = GetFile(file, this.Language, config.Notification.DefaultLanguage, "CleanDataFailure");
                        send = true;
                    }
                    break;
            }

            if (send)
            {
                string subject = "";
                // The subject is set inside GetEmailBody from the template's SUBJECT: line when
                // there is one.
                string body = Mails.GetEmailBody(this.Language, process.ExecutionDate, process.Status, process.ProcessMessage, process.Site, file, process.IdProcess, out subject);

                // Errors from sending propagate to the caller, which logs them.
                Mails.SendMail(mailsTo.ToString(), body, config.Notification.Sender, config.Notification.SmtpServer, subject);
            }

        }

        /// <summary>
        /// Builds templates/folder/BodyMail-language.html. If that file is missing and the language
        /// has a hyphen, it tries the part before the hyphen, then defaultLanguage. For example,
        /// "pt-BR" tries BodyMail-pt-BR.html, then BodyMail-pt.html, then the default.
        /// </summary>
        private string GetFile(string file, string language, string defaultLanguage, string folder)
        {
            string templates = file;
            file = string.Format("{0}/{2}/BodyMail-{1}.html", templates, language, folder);
            if (!System.IO.File.Exists(file))
            {
                // A hyphenless language whose file is missing gets no fallback, and the
                // default-language path is returned without an existence check. In both cases,
                // reading the file later throws.
                if (language.IndexOf("-") > -1)
                {
                    string onlylanguage = language.Substring(0, language.IndexOf("-"));
                    file = string.Format("{0}/{2}/BodyMail-{1}.html", templates, onlylanguage, folder);
                    if (!System.IO.File.Exists(file))
                    {
                        file = string.Format("{0}/{2}/BodyMail-{1}.html", templates, defaultLanguage, folder);
                    }
                }
            }
            return file;
        }
    }
}
