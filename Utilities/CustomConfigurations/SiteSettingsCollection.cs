/*
 * Builds the collection of SiteSettingsElement entries, one for each configured site, with each
 * element's Title as its key within the collection.
 */
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class SiteSettingsCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new SiteSettingsElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((SiteSettingsElement)element).Title;
        }
    }
}
