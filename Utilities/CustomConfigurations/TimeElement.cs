/*
 * Maps one time entry: a required Title that is the key property and a required Time. Time is kept
 * as a string, so its format is not checked when the configuration loads.
 */
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class TimeElement : ConfigurationElement
    {
        [ConfigurationProperty("Title", IsRequired = true, IsKey = true)]
        public string Title
        {
            get { return this["Title"].ToString(); }
            set { this["Title"] = value; }
        }

        [ConfigurationProperty("Time", IsRequired = true)]
        public string Time
        {
            get { return this["Time"].ToString(); }
            set { this["Time"] = value; }
        }
    }
}
