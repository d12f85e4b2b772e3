/*
 * Holds the monitor block's four required attributes: a wait time, a retry limit, a cleanHistory
 * flag and a historyDays count, each converted with Convert when read.
 */
using System; 
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class MonitorSettingsElement : ConfigurationElement
    {
        [ConfigurationProperty("waitTime", IsRequired = true)]
        public int WaitTime 
        {
            // Convert.ToInt32 turns a null stored value into 0 instead of throwing. The other
            // getters here behave the same way, with ToBoolean giving false for null.
            get { return Convert.ToInt32(this["waitTime"]); }
            set { this["waitTime"] = value; }
        }

        [ConfigurationProperty("maxRetries", IsRequired = true)]
        public int MaxRetries
        {
            get { return Convert.ToInt32(this["maxRetries"]); }
            set { this["maxRetries"] = value; }
        }

        [ConfigurationProperty("cleanHistory", IsRequired = true)]
        public bool CleanHistory
        {
            get { return Convert.ToBoolean(this["cleanHistory"]); }
            set { this["cleanHistory"] = value; }
        }

        [ConfigurationProperty("historyDays", IsRequired = true)]
        public int HistoryDays
        {
            get { return Convert.ToInt32(this["historyDays"]); }
            set { this["historyDays"] = value; }
        }
    }  
}
