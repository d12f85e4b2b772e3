/*
 * Describes one site: a required Title used as the key property, a required Path and Language, and
 * an optional Lists collection.
 */
using System.Configuration;

namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class SiteSettingsElement : ConfigurationElement
    {
        [ConfigurationProperty("Title", IsRequired = true, IsKey = true)]
        public string Title
        {
            // ToString is called on the stored value directly, so a null value throws
            // NullReferenceException instead of returning an empty string.
            get { return this["Title"].ToString(); }
            set { this["Title"] = value; }
        }

        [ConfigurationProperty("Path", IsRequired = true)]
        public string Path
        {
            get { return this["Path"].ToString(); }
            set { this["Path"] = value; }
        }
        
        [ConfigurationProperty("Language", IsRequired = true)]
        public string Language
        {
            get { return this["Language"].ToString(); }
            set { this["Language"] = value; }
        }

        /// <summary>
        /// List entries are written as addList, clearLists and removeLists elements. Path and
        /// Language are not validated here.
        /// </summary>
        [ConfigurationProperty("Lists", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(ListCollection),
        AddItemName = "addList",
        ClearItemsName = "clearLists",
        RemoveItemName = "removeLists")]
        public ListCollection Lists
        {
            get { return this["Lists"] as ListCollection; }
        }
    }
}
