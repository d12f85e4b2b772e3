namespace LANLETRA.AuditLogRetention.Business.Interfaces
{
    /// <summary>
    /// Service interface.
    /// </summary>
    public interface IService
    {
        /// <summary>
        /// Start service.
        /// </summary>
        void Start();
        
        /// <summary>
        /// Stop service.
        /// </summary>
        void Stop();
    }
}
