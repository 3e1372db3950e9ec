/*
 * Sends HTML e-mail through the SMTP server named in the MailServer app setting, and checks
 * address syntax with a regular expression. Every sending path ends in SendTo(fromEmail, toEmail,
 * subject, body). The two- and three-argument wrappers read the MailRecepient or MailSender
 * setting and swallow failures, so callers get either nothing back or a bool.
 */
using System;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace CMS.Util
{
    public class MailSender
    {
        public MailSender()
        {
        }

        /// <summary>
        /// Salje e-mail na adresu zadatu u konfiguraciji
        /// </summary>
        /// <param name="subject">naslov poruke koja se salje</param>
        /// <param name="pitanje">tekst poruke koja se salje</param>
        public static void Send(string subject, string pitanje)
        {
            string Recepient = "";
            try
            {
                Recepient = System.Configuration.ConfigurationManager.AppSettings["MailRecepient"];
            }
            catch { }

            try
            {
                // With three arguments this resolves to Send(fromEmail, subject, body). The
                // configured recipient therefore becomes the From address, and the message is sent
                // to that same configured recipient.
                Send(Recepient, subject, pitanje);
            }
            catch { }

            return;
        }

        /// <summary>
        /// Sends to mailto, from the configured recipient address, the sender that Send uses.
        /// </summary>
        public static void SendTo(string subject, string pitanje, string mailto)
        {
            string Recepient = "";
            try
            {
                Recepient = System.Configuration.ConfigurationManager.AppSettings["MailRecepient"];
            }
            catch { }
            try
            {
                SendTo(Recepient, mailto, subject, pitanje);
            }
            catch { }
        }
        public static bool SendToVer2(string subject, string poruka, string mailto)
        {
            try
            {
                // Unlike SendTo above, the From address comes from the MailSender setting and the
                // send result is returned. A null setting makes MailAddress throw, and the catch
                // turns that into false.
                return SendTo(System.Configuration.ConfigurationManager.AppSettings["MailSender"], mailto, subject, poruka);
            }
            catch
            {
                return false;
            }
        }

        public static void Send(string fromEmail, string subject, string body)
        {
            SendTo(fromEmail, System.Configuration.ConfigurationManager.AppSettings["MailRecepient"], subject, body);
        }
        public static bool SendTo(string fromEmail, string toEmail, string subject, string body)
        {
            // Addresses are built before the try, so a malformed or null address throws to the
            // caller instead of being logged. Only failures of the SMTP send itself are logged and
            // reported as false.
            MailMessage myMessage = new MailMessage();
            myMessage.From = new MailAddress(fromEmail);

            myMessage.To.Add(toEmail);

            myMessage.Subject = subject;
            myMessage.Body = body;
            myMessage.IsBodyHtml = true;

            SmtpClient smtpClient = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["MailServer"]);

            try
            {
                smtpClient.Send(myMessage);

                return true;
            }
            catch (Exception ex)
            {
                Logger.PublishException(ex);
                return false;
            }
            finally
            {
                // Runs whether the send succeeded or failed.
                myMessage.Dispose();
                smtpClient.Dispose();
            }
        }

        public static bool isEmail(string inputEmail)
        {
            string strRegex = @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" + @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" + @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$";
            Regex re = new Regex(strRegex);
            if (re.IsMatch(inputEmail))
                return true;
            else
                return false;
        }
    }
}
