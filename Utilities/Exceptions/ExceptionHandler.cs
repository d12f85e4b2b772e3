/*
 * Writes error, information and warning messages to the Windows Application event log under a
 * source name chosen by the caller. Six public methods each pick an entry type and pass either an
 * exception or a plain message to two private Handle overloads. The exception overload turns the
 * exception into text and forwards it to the message overload, which registers the source if
 * needed and writes the entry. Every method catches all exceptions, so a logging failure never
 * reaches the caller.
 */
using System;
using System.Diagnostics;

namespace LANLETRA.AuditLogRetention.Utilities.Exceptions
{
    public class ExceptionHandler
    {
        /// <summary>
        /// Logs at Error level; a null ex fails inside the private overload and is swallowed there
        /// like any other failure.
        /// </summary>
        public static void HandleException(Exception ex, string source)
        {
            try
            {
                Handle(ex, source, EventLogEntryType.Error);
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        public static void HandleException(string message, string source)
        {
            try
            {
                Handle(message, source, EventLogEntryType.Error);
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        public static void HandleInformation(Exception ex, string source)
        {
            try
            {
                Handle(ex, source, EventLogEntryType.Information);
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        public static void HandleInformation(string message, string source)
        {
            try
            {
                Handle(message, source, EventLogEntryType.Information);
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        public static void HandleWarning(Exception ex, string source)
        {
            try
            {
                Handle(ex, source, EventLogEntryType.Warning);
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        public static void HandleWarning(string message, string source)
        {
            try
            {
                Handle(message, source, EventLogEntryType.Warning);
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        private static void Handle(Exception ex, string source, EventLogEntryType type)
        {
            try
            {
                string message;

                // Only the first inner exception's message is added, so deeper nested exceptions
                // and stack traces are lost; for example "Save failed - Disk full".
                if (ex.InnerException != null)
                {
                    message = string.Format("{0} - {1}", ex.Message, ex.InnerException.Message);
                }
                else
                {
                    message = ex.Message;
                }

                Handle(message, source, type);
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }

        private static void Handle(string message, string source, EventLogEntryType type)
        {
            try
            {
                // A new source is registered against this log, and the entry below is written to
                // the same log.
                const string appLogSource = "Application";

                //create the event source if it does not exist
                if (!EventLog.SourceExists(source))
                {
                    // Registering a source can fail if the process lacks rights; that error lands
                    // in the empty catch and the entry is not written.
                    EventLog.CreateEventSource(source, appLogSource);
                }

                EventLog evtLog;
                // Log and Source must both be set before WriteEntry so the entry goes to the
                // Application log under the caller's source.
                evtLog = new EventLog();
                evtLog.Log = appLogSource;
                evtLog.Source = source;
                evtLog.WriteEntry(message, type);
            }
            catch (Exception)
            {
                //Do nothing.
            }
        }
    }
}
