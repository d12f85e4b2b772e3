/*
 * Plain data holder for one audit record: settable properties with no logic, plus the Success and
 * Message flags inherited from EntityBase.
 */
using LANLETRA.AuditLogRetention.Business.Entities.Bases;
using System;

namespace LANLETRA.AuditLogRetention.Business.Entities
{
    public class AuditData : EntityBase
    {
        public string SiteId { get; set; }
        public string ItemId { get; set; }
        public int ItemType { get; set; }
        public int UserId { get; set; }
        public string MachineName { get; set; }
        public string MachineIp { get; set; }
        public string DocLocation { get; set; }
        public string LocationType { get; set; }
        public DateTime Occurred { get; set; }
        public string Event { get;  set; }
        public string EventName { get; set; }
        public string EventSource { get; set; }
        public string SourceName { get; set; }
        public string EventData { get; set; }
        /// <summary>
        /// IdProcess has the same name and int type as Processes.IdProcess, but nothing here makes
        /// the two values match.
        /// </summary>
        public int IdProcess { get; set; }
    }
}
