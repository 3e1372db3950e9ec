/*
 * Converts user input to and from its stored form. The string ForDb strips a marker tag, doubles
 * single quotes, trims spaces and HTML-encodes, while ForUI reverses the encoding and the quote
 * doubling. The numeric and date parsers fall back to 0 or DateTime.MinValue instead of throwing.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

namespace CMS.Util
{
    public class Prepare
    {
        public Prepare()
        {
        }
        public static string ForDb(string s)
        {
            // Quotes are doubled before HTML encoding, so ForUI has to decode first and only then
            // collapse the doubled quotes, which is the order it uses.
            return HttpUtility.HtmlEncode(s.Replace("<br type=\"_moz\" />", "").Replace("'", "''").Trim(' '));
        }
        public static string ForDb(TextBox tb)
        {
            return HttpUtility.HtmlEncode(tb.Text.Replace("'", "''").Trim(' '));
        }
        public static int ForDb_int(string s)
        {
            if (s == null) return 0;
            try
            {
                return int.Parse(s);
            }
            catch 
            {
                return 0;
            }
            
        }
        public static string FilenameForDisk(string s)
        {
            // Only the final path segment is kept, so a client path like C:\a\my file.jpg yields
            // my_file.jpg.
            return Path.GetFileName(s).Replace(" ", "_");
        }
        public static DateTime ForDb_Date(TextBox textBox)
        {
            return ForDb_Date(textBox.Text);
        }
        public static DateTime ForDb_Date(string DateString)
        {
            try
            {
                return DateTime.Parse(DateString);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
        public static int ForDb_int(TextBox tb)
        {
            try
            {
                return int.Parse(tb.Text);
            }
            catch 
            {
                return 0;
            }
        }
        public static string ForUI(string s)
        {
            return HttpUtility.HtmlDecode(s).Replace("''", "'");
        }
        public static string ForUI(int i)
        {
            return ForUI(i.ToString());
        }
    }
}
