/*
 * Plain data holder of three settable strings, plus the inherited Success and Message; none is
 * checked.
 */
using LANLETRA.AuditLogRetention.Business.Entities.Bases;

namespace LANLETRA.AuditLogRetention.Business.Entities
{
    public class Items : EntityBase
    {
        public string ItemId { get; set; }
        public string SiteId { get; set; }
        public string ItemName { get; set; }
    }
}
