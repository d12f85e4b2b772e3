/*
 * Defines the configuration section that ties the settings together. It has required monitor,
 * execution and notification child elements, each returned through a cast of the base indexer, and
 * a collection of site settings.
 */
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class MonitorSettingsSection : ConfigurationSection
    {
        [ConfigurationProperty("monitor", IsRequired = true)]
        public MonitorSettingsElement Monitor 
        {
            // The direct cast throws InvalidCastException if the stored value has another type,
            // unlike the as cast used for SitesSettings.
            get { return (MonitorSettingsElement)this["monitor"]; }
            set { this["monitor"] = value; }
        }

        [ConfigurationProperty("execution", IsRequired = true)]
        public ExecutionSettingsElement Execution
        {
            get { return (ExecutionSettingsElement)this["execution"]; }
            set { this["execution"] = value; }
        }

        [ConfigurationProperty("notification", IsRequired = true)]
        public NotificationSettingsElement Notification
        {
            get { return (NotificationSettingsElement)this["notification"]; }
            set { this["notification"] = value; }
        }

        /// <summary>
        /// Sites are written in XML as addSite, clearSites and removeSites elements. The collection
        /// is not marked required, so a configuration may leave it out.
        /// </summary>
        [ConfigurationCollection(typeof(SiteSettingsCollection),
        AddItemName = "addSite",
        ClearItemsName = "clearSites",
        RemoveItemName = "removeSites")]
        [ConfigurationProperty("SitesSettings", IsDefaultCollection = false)]
        public SiteSettingsCollection SitesSettings
        {
            get
            {
                return this["SitesSettings"] as SiteSettingsCollection;
            }
        }
    }  
}
