/*
 * Writes diagnostic output in two ways. Exception details and simple trace lines are appended as
 * UTF-8 text to files under the web application. Typed messages are stored as Log records through
 * the log repository. The Log overloads chain: the type-only one passes an empty message, and the
 * two-argument one looks up the current user by identity name and forwards that user's id. The
 * file-writing methods depend on HttpContext.Current for path mapping.
 */
using System;
using System.IO;
using System.Text;
using System.Web;

namespace CMS
{
    public class Logger
    {
        public static void PublishException(Exception ex)
        {
            // The writer opens in append mode, so each exception adds a new block to the end of
            // the configured log file, and the finally block closes it even if building the text
            // throws.
            StreamWriter sw = new StreamWriter(HttpContext.Current.Server.MapPath(Util.Configuration.resolveUrl(Util.Configuration.EXCEPTION_LOG)), true, Encoding.UTF8);
            try
            {
                sw.Write("\r\n\r\n---------------------------\r\n" + 
                            DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString() + " " + Util.Configuration.Settings.WebsiteName +
                            " \r\nMessage: " + ex.Message +
                            "\r\nSource: " + ex.Source +
                            "\r\nForm: " + HttpContext.Current.Request.Form.ToString() +
                            "\r\nQueryString: " + HttpContext.Current.Request.QueryString.ToString() +
                            "\r\nTargetSite: " + ex.TargetSite +
                            "\r\nStackTrace: " + ex.StackTrace);
            }
            finally
            {
                sw.Close();
            }
        }
        public static void Log(int UserId, string Type, string Message)
        {
            Log newLog = new Log();
                newLog.UserId = UserId;
                newLog.DateTime = DateTime.Now;
                newLog.Message = Message;
                newLog.Type = Type;

            DAL.Factories.LogRepository.Current.Insert(newLog);
        }
        public static void Log(string Type,string Message)
        {
            try
            {
                // Any failure during the lookup or the insert is swallowed, and nothing is logged
                // when no user matches the identity name.
                var user = Util.UsersHelper.getById(HttpContext.Current.User.Identity.Name);
                if (user != null)
                {
                        Log(user.Id, Type, Message);
                }
            }
            catch(Exception)
            {
            }
        }
        public static void Log(string Type)
        {
            Log(Type, "");
        }

        public static void simpleLog(string s)
        {
            StreamWriter sw = new StreamWriter(HttpContext.Current.Server.MapPath("~/simple.log"), true, Encoding.UTF8);
            DateTime date = DateTime.Now;
            sw.Write("# " + date.ToLongDateString() + " " + date.ToLongTimeString() + " " + date.Millisecond + " > " + "CMS.Util.Logger > " +s + "\r\n");
            sw.Close();
        }

    }
}
