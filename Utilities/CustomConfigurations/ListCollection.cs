/*
 * Builds the collection of ListElement entries, one for each configured child, with each element's
 * Title as its key within the collection.
 */
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class ListCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ListElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ListElement)element).Title;
        }
    }
}
