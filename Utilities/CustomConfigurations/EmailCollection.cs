/*
 * Builds the collection of EmailElement entries, one for each configured child, with each
 * element's Title as its key within the collection.
 */
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class EmailCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new EmailElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((EmailElement)element).Title;
        }
    }
}
