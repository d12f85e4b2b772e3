/*
 * Plain data holder for one process record, with no logic; it inherits Success and Message.
 */
using LANLETRA.AuditLogRetention.Business.Entities.Bases;
using System;

namespace LANLETRA.AuditLogRetention.Business.Entities
{
    public class Processes : EntityBase
    {
        public int IdProcess { get; set; }
        public string Site { get; set; }
        public DateTime ExecutionDate { get; set; }
        public string Status { get; set; }
        public string ProcessMessage { get; set; }
        
        /// <summary>
        /// Until set, ExportedToOlap is false and both DateTime fields are DateTime.MinValue.
        /// </summary>
        public bool ExportedToOlap { get; set; }
        public DateTime LastExecutionDate { get; set; }
    }
}
