/*
 * Maps one email entry of the custom configuration: a required Title, marked as the key property,
 * and a required Email, both read back as strings through the base indexer.
 */
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class EmailElement : ConfigurationElement
    {
        [ConfigurationProperty("Title", IsRequired = true, IsKey = true)]
        public string Title
        {
            get { return this["Title"].ToString(); }
            set { this["Title"] = value; }
        }

        [ConfigurationProperty("Email", IsRequired = true)]
        public string Email
        {
            get { return this["Email"].ToString(); }
            set { this["Email"] = value; }
        }
    }
}
