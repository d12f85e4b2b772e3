/*
 * Collects the notification settings: the SMTP server and sender, two flags for mail on success
 * and on failure, an optional Emails collection, a templates value and a default language.
 */
using System; 
using System.Configuration;
 
namespace LANLETRA.AuditLogRetention.Utilities.CustomConfigurations
{
    public class NotificationSettingsElement : ConfigurationElement
    {
        [ConfigurationProperty("smtpServer", IsRequired = true)]
        public String SmtpServer 
        {
            // Convert.ToString gives an empty string for a null value, so these string getters do
            // not throw where a direct ToString would.
            get { return Convert.ToString(this["smtpServer"]); }
            set { this["smtpServer"] = value; }
        }

        [ConfigurationProperty("sender", IsRequired = true)]
        public String Sender 
        {
            get { return Convert.ToString(this["sender"]); }
            set { this["sender"] = value; }
        }

        /// <summary>
        /// SuccessEmail and FailureEmail are separate booleans, so both, either or neither may be
        /// set.
        /// </summary>
        [ConfigurationProperty("successEmail", IsRequired = true)]
        public bool SuccessEmail
        {
            get { return Convert.ToBoolean(this["successEmail"]); }
            set { this["successEmail"] = value; }
        }

        [ConfigurationProperty("failureEmail", IsRequired = true)]
        public bool FailureEmail
        {
            get { return Convert.ToBoolean(this["failureEmail"]); }
            set { this["failureEmail"] = value; }
        }

        /// <summary>
        /// Email entries are edited with addEmail, clearEmails and removeEmails elements. The as
        /// cast yields null if the stored value is not an EmailCollection.
        /// </summary>
        [ConfigurationProperty("Emails", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(EmailCollection),
        AddItemName = "addEmail",
        ClearItemsName = "clearEmails",
        RemoveItemName = "removeEmails")]
        public EmailCollection Emails 
        { 
            get { return this["Emails"] as EmailCollection; } 
        }

        /// <summary>
        /// Templates and DefaultLanguage are plain strings with no validation here, so any text the
        /// configuration holds is returned as written.
        /// </summary>
        [ConfigurationProperty("templates", IsRequired=true)]
        public String Templates 
        {
            get { return Convert.ToString(this["templates"]); }
            set { this["templates"] = value; }
        }

        [ConfigurationProperty("defaultLanguage", IsRequired = true)]
        public String DefaultLanguage 
        {
            get { return Convert.ToString(this["defaultLanguage"]); }
            set { this["defaultLanguage"] = value; }
        }

    }
}
