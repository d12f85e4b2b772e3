/*
 * Abstract base that gives every entity shown here its Success and Message properties.
 */
namespace LANLETRA.AuditLogRetention.Business.Entities.Bases
{
    public abstract class EntityBase
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
