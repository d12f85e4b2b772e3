/*
 * Plain data holder with an int UserId and string fields, inheriting Success and Message from
 * EntityBase.
 */
using LANLETRA.AuditLogRetention.Business.Entities.Bases;

namespace LANLETRA.AuditLogRetention.Business.Entities
{
    public class Users : EntityBase
    {
        public int UserId { get; set; }
        public string SiteId { get; set; }
        public string LoginName { get; set; }
        public string Name { get; set; }
    }
}
