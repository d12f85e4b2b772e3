/*
 * Maps one list entry: a required Title that serves as the key property and a required List value,
 * both returned by calling ToString on the stored value.
 */
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class ListElement : ConfigurationElement
    {
        [ConfigurationProperty("Title", IsRequired = true, IsKey = true)]
        public string Title
        {
            get { return this["Title"].ToString(); }
            set { this["Title"] = value; }
        }

        [ConfigurationProperty("List", IsRequired = true)]
        public string List
        {
            get { return this["List"].ToString(); }
            set { this["List"] = value; }
        }
    }
}
