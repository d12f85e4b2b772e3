/*
 * Builds the collection of TimeElement entries, one for each configured time, with each element's
 * Title as its key within the collection.
 */
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class TimeCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new TimeElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((TimeElement)element).Title;
        }
    }
}
