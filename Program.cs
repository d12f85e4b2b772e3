using System.Collections.Generic;
using System.Configuration;
using System.ServiceProcess;
using System.Threading;
using LANLETRA.AuditLogRetention.Business.Implementations;
using LANLETRA.AuditLogRetention.Utilities.CustomConfigurations;

namespace LANLETRA.AuditLogRetention
{
    /// <summary>
    /// Windows service: one backup worker for each list of each site, and one clean worker per site.
    /// </summary>
    public class AuditLogRetentionService : ServiceBase
    {
        private readonly List<AuditLogService> _services = new List<AuditLogService>();

        public static void Main()
        {
            ServiceBase.Run(new AuditLogRetentionService { ServiceName = "AuditLogRetention" });
        }

        protected override void OnStart(string[] args)
        {
            MonitorSettingsSection config = (MonitorSettingsSection)ConfigurationManager.GetSection("monitorSettingsGroup/monitorSettings");
            foreach (SiteSettingsElement site in config.SitesSettings)
            {
                foreach (ListElement list in site.Lists)
                {
                    Run(site, list.List, false);
                }
                Run(site, null, true);
            }
        }

        protected override void OnStop()
        {
            foreach (AuditLogService service in _services)
            {
                service.Stop();
            }
        }

        private void Run(SiteSettingsElement site, string list, bool clean)
        {
            AuditLogService service = new AuditLogService { Path = site.Path, Language = site.Language, List = list, Continue = true };
            _services.Add(service);
            // The workers sleep between runs: they must not keep the process alive after the service stops.
            new Thread(clean ? (ThreadStart)service.StartClean : service.Start) { IsBackground = true }.Start();
        }
    }
}
