using System;
using LANLETRA.AuditLogRetention.Utilities.Exceptions;

namespace LANLETRA.AuditLogRetention.Business.Bases
{
    /// <summary>
    /// Clase Base
    /// </summary>
    public abstract class Base
    {
        /// <summary>
        /// Manejo de Excepción del Negocio
        /// </summary>
        /// <param name="ex">Excepción</param>
        public void HandleException(Exception ex)
        {
            // Every subclass sends exceptions to the shared handler, tagged with this same fixed
            // source name.
            ExceptionHandler.HandleException(ex, "AuditLogRetention Business");
        }
    }
}
