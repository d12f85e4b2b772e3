/*
 * Builds and sends the HTML notification mails. GetEmailBody reads a template file, takes its
 * SUBJECT: line as the subject and replaces ***...*** placeholders in the rest. SendMail then
 * delivers the result over SMTP to a semicolon-separated recipient list.
 */
namespace LANLETRA.AuditLogRetention.Business.Utility
{
    using System;
    using System.Net.Mail;
    using System.Text;
    using System.IO;

    /// <summary>
    /// Mails class.
    /// </summary>
    public abstract class Mails
    {
        /// <summary>
        /// Send the mail.
        /// </summary>
        /// <param name="mailTo">Mail to.</param>
        /// <param name="body">Body of the mail.</param>
        /// <param name="mailFrom">Mail from.</param>
        /// <param name="smtpServer">Smtp server.</param>
        /// <param name="subject">Subject of the mail.</param>
        public static void SendMail(string mailTo, string body, string mailFrom, string smtpServer, string subject)
        {
            try
            {
                MailMessage message = new MailMessage();
                // Empty pieces, such as the one after a trailing semicolon, are skipped.
                string[] mailsTo = mailTo.Split(';');
                foreach (string mail in mailsTo)
                {
                    if (!string.IsNullOrEmpty(mail))
                    {
                        message.To.Add(mail);
                    }                   
                }
                message.From = new MailAddress(mailFrom);
                message.Subject = subject;
                message.Body = body; 

                // The body is sent as UTF-8 HTML whatever encoding the template was read with.
                message.IsBodyHtml = true;                
                message.BodyEncoding = Encoding.UTF8;

                SmtpClient client = new SmtpClient(smtpServer);
                client.Send(message);

            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception carrying only the message, so callers lose the
                // original type and stack trace.
                throw new Exception(ex.Message);
            }
        }

        public static string GetEmailBody(string language, DateTime executionDate, string estatus, string message, string site, string file, int id, out string subject)
        {
            subject = "Audit Log Retention";
            StringBuilder str = new StringBuilder();
            // iso-8859-1 is the fallback for any unlisted language; only "ru" and "pl" switch to
            // utf-8. The case is chosen by the first two lower-cased characters, so "ru-RU" reads
            // as utf-8, and a language shorter than two characters throws.
            string encoding = "iso-8859-1";
            switch(language.ToLower().Substring(0, 2))
            {
                case "en":
                case "es":
                case "fr":
                case "pt":
                case "de":
                case "it":
                    encoding = "iso-8859-1";
                    break;
                case "ru":
                case "pl":
                    encoding = "utf-8";
                    break;
            }
            // Lectura utilizando clase StreamReader
            StreamReader sr = new StreamReader(file, Encoding.GetEncoding(encoding));
            // Extraer caracteres hasta el fin del archivo
            using (sr)
            {      
                  string linea;
                  while ((linea = sr.ReadLine()) != null)
                  {
                      // A line containing SUBJECT: anywhere becomes the subject with only the
                      // marker removed, and it is left out of the body. A later such line
                      // overwrites an earlier one.
                      if (linea.IndexOf("SUBJECT:") > -1)
                      {
                          subject = linea.Replace("SUBJECT:", "");
                      }
                      else
                      {
                          // Lines are appended with no separator, so the end of one line touches
                          // the start of the next.
                          str.Append(linea);
                      }
                      
                  }
            }

            // Placeholders are replaced only in the body, never in the subject.
            str.Replace("***PROCESSID***", id.ToString());
            str.Replace("***DOMAIN***", site);
            // Formatted as year-month-day with 24-hour time, matching the HH:mm style used for
            // scheduling.
            str.Replace("***EXECUTIONDATE***", executionDate.ToString("yyyy-MM-dd HH:mm"));
            str.Replace("***STATUS***", estatus);
            str.Replace("***MESSAGE***", message);
            return str.ToString();
        }
    }
}
