/*
 * Plain data holder with two string properties, inheriting Success and Message.
 */
using LANLETRA.AuditLogRetention.Business.Entities.Bases;

namespace LANLETRA.AuditLogRetention.Business.Entities
{
    public class Sites : EntityBase
    {
        public string SiteId { get; set; }
        public string SiteName { get; set; }
    }
}
