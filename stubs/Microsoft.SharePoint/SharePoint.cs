// Stand-in for SharePoint's server object model (Microsoft.SharePoint), a host server that can't be had here.
// Only the members that AuditLogService calls. A site is one XML file (see example-site.xml): the site URL's
// path names the file under the working directory, with .xml added. Audit times are UTC, as SharePoint's are.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public enum SPAuditEventType { CheckOut, CheckIn, View, Delete, Update, Custom }

    public enum SPAuditItemType { Site, Web, List, ListItem, Document, Folder }

    public enum SPAuditLocationType { Invalid, Url, ClientLocation }

    public enum SPAuditEventSource { SharePoint, ObjectModel }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>
        /// The delegate just runs on the calling thread, whereas Microsoft.SharePoint runs it under
        /// the application pool identity.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            secureCode();
        }
    }

    public class SPSite : IDisposable
    {
        private readonly XElement _file;

        public SPSite(string requestUrl)
        {
            _file = XElement.Load(Path.Combine(Directory.GetCurrentDirectory(), new Uri(requestUrl).AbsolutePath.TrimStart('/') + ".xml"));
        }

        public SPWeb OpenWeb()
        {
            return new SPWeb(_file);
        }

        /// <summary>
        /// Does nothing, as the site is only a loaded XML tree; SharePoint's SPSite.Dispose frees
        /// the site's unmanaged resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPWeb : IDisposable
    {
        internal SPWeb(XElement site)
        {
            Lists = new SPListCollection();
            Lists.AddRange(site.Elements("list").Select(list => new SPList(list)));
            SiteUsers = new SPUserCollection();
            SiteUsers.AddRange(site.Elements("user").Select(user => new SPUser(user)));
            Audit = new SPAudit(site);
        }

        public SPListCollection Lists { get; private set; }

        public SPUserCollection SiteUsers { get; private set; }

        public SPAudit Audit { get; private set; }

        public void Dispose()
        {
        }
    }

    public class SPListCollection : List<SPList>
    {
        public SPList this[string strListName]
        {
            get
            {
                SPList list = Find(l => l.Title == strListName);
                if (list == null)
                {
                    throw new ArgumentException(string.Format("List '{0}' does not exist.", strListName));
                }
                return list;
            }
        }
    }

    public class SPList
    {
        private readonly XElement _list;

        internal SPList(XElement list)
        {
            _list = list;
        }

        internal string Title
        {
            get { return (string)_list.Attribute("title"); }
        }

        public SPListItem GetItemByUniqueId(Guid uniqueId)
        {
            XElement item = _list.Elements("item").FirstOrDefault(i => (Guid)i.Attribute("id") == uniqueId);
            if (item == null)
            {
                throw new ArgumentException("Item does not exist.");
            }
            return new SPListItem { Name = (string)item.Attribute("name") };
        }
    }

    public class SPListItem
    {
        public string Name { get; internal set; }
    }

    public class SPUserCollection : List<SPUser>
    {
        public SPUser GetByID(int id)
        {
            SPUser user = Find(u => u.ID == id);
            if (user == null)
            {
                throw new ArgumentException("User cannot be found.");
            }
            return user;
        }
    }

    public class SPUser
    {
        internal SPUser(XElement user)
        {
            ID = (int)user.Attribute("id");
            LoginName = (string)user.Attribute("loginName");
            Name = (string)user.Attribute("name");
        }

        internal int ID { get; private set; }

        public string LoginName { get; private set; }

        public string Name { get; private set; }
    }

    public class SPAuditQuery
    {
        internal string List;

        /// <summary>
        /// The site is ignored here, whereas SharePoint scopes the query to it.
        /// </summary>
        public SPAuditQuery(SPSite site)
        {
        }

        public void RestrictToList(SPList list)
        {
            List = list.Title;
        }
    }

    public class SPAudit
    {
        private readonly XElement _site;

        internal SPAudit(XElement site)
        {
            _site = site;
        }

        /// <summary>
        /// Every entry in the file is returned, narrowed only by list title, whereas SharePoint's
        /// GetEntries also applies any date range and row limit set on the query.
        /// </summary>
        public SPAuditEntryCollection GetEntries(SPAuditQuery query)
        {
            SPAuditEntryCollection entries = new SPAuditEntryCollection();
            entries.AddRange(_site.Elements("entry")
                .Where(entry => query.List == null || (string)entry.Attribute("list") == query.List)
                .Select(entry => new SPAuditEntry((Guid)_site.Attribute("id"), entry)));
            return entries;
        }
    }

    public class SPAuditEntryCollection : List<SPAuditEntry>
    {
    }

    public class SPAuditEntry
    {
        internal SPAuditEntry(Guid siteId, XElement entry)
        {
            SiteId = siteId;
            ItemId = (Guid)entry.Attribute("itemId");
            ItemType = Parse<SPAuditItemType>(entry, "itemType");
            UserId = (int)entry.Attribute("userId");
            MachineName = (string)entry.Attribute("machineName");
            MachineIP = (string)entry.Attribute("machineIp");
            DocLocation = (string)entry.Attribute("docLocation");
            LocationType = Parse<SPAuditLocationType>(entry, "locationType");
            Occurred = XmlConvert.ToDateTime((string)entry.Attribute("occurred"), XmlDateTimeSerializationMode.Utc);
            Event = Parse<SPAuditEventType>(entry, "event");
            EventName = (string)entry.Attribute("eventName");
            EventSource = Parse<SPAuditEventSource>(entry, "eventSource");
            SourceName = (string)entry.Attribute("sourceName");
            EventData = (string)entry.Attribute("eventData");
        }

        public Guid SiteId { get; private set; }
        public Guid ItemId { get; private set; }
        public SPAuditItemType ItemType { get; private set; }
        public int UserId { get; private set; }
        public string MachineName { get; private set; }
        public string MachineIP { get; private set; }
        public string DocLocation { get; private set; }
        public SPAuditLocationType LocationType { get; private set; }
        public DateTime Occurred { get; private set; }
        public SPAuditEventType Event { get; private set; }
        public string EventName { get; private set; }
        public SPAuditEventSource EventSource { get; private set; }
        public string SourceName { get; private set; }
        public string EventData { get; private set; }

        private static T Parse<T>(XElement entry, string name)
        {
            return (T)Enum.Parse(typeof(T), (string)entry.Attribute(name));
        }
    }
}
