/*
 * Describes the execution settings: a required intervalType attribute read as the Intervals enum,
 * a required minutes count, and an optional Times collection of time entries.
 */
using System;  
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class ExecutionSettingsElement : ConfigurationElement
    {
        public enum Intervals { Eachtime, Followingtimes };

        [ConfigurationProperty("intervalType", IsRequired = true)]
        public Intervals IntervalType
        {
            get { return (Intervals)this["intervalType"]; }
            set { this["intervalType"] = value; }
        }

        [ConfigurationProperty("minutes", IsRequired = true)]
        public int Minutes
        {
            get { return Convert.ToInt32(this["minutes"]); }
            set { this["minutes"] = value; }
        }

        /// <summary>
        /// In XML the entries are written as addTime, clearTimes and removeTimes elements. The as
        /// cast yields null instead of throwing if the stored value is not a TimeCollection.
        /// </summary>
        [ConfigurationProperty("Times", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(TimeCollection),
        AddItemName = "addTime",
        ClearItemsName = "clearTimes",
        RemoveItemName = "removeTimes")]
        public TimeCollection Times 
        {
            get { return this["Times"] as TimeCollection; }
        }
    }
}
