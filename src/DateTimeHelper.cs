/*
 * Static helpers that write DateTime values in fixed text layouts and parse two dash-separated
 * layouts back. They also compute a week-of-year number with weeks starting on Monday, and map a
 * day of week or a month number to a fixed lowercase name. The methods share no state. shortForm
 * and preciseTime read the local clock through DateTime.Now, and both parsers fall back to it. The
 * text that myDateFormat writes is the text that fromMyFormat reads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace CMS.Util
{
    public class DateTimeHelper
    {
        public DateTimeHelper()
        {
        }

        public static  string sqlDateTimeFormat(DateTime dt)
        {
            // Month first and no zero padding, e.g. 3/7/2024 9:5:3.042. Milliseconds always take
            // three digits, so .042 means 42 ms.
            return dt.Month + "/" + dt.Day + "/" + dt.Year + " " + dt.Hour + ":" + dt.Minute + ":" + dt.Second + "." + dt.Millisecond.ToString("000");
        }

        public static int GetWeekNumber(DateTime date)
        {
            int weekNum = 0;
            bool fourthIsFirst = false;

            //First, we get the day of the year
            int day = date.DayOfYear;

            //Now, we get the day of week of January 1st of the given year 
            int beginningOfYear = (int)(new DateTime(date.Year, 1, 1).DayOfWeek);

            //get the day of week of the last day of the year
            int endOfYear = (int)(new DateTime(date.Year, 12, 31).DayOfWeek);

            //Convert Sundays...just for this
            if (beginningOfYear == 0)
                beginningOfYear = 7;
            if (endOfYear == 0)
                endOfYear = 7;

            // This counts the days from January 1 through the first Sunday, which is 1 to 7 once
            // Sunday has been renumbered 7 above. For example, a year starting on a Friday (5)
            // gives 3.
            int firstWeek = 8 - beginningOfYear;

            // Only a year that starts or ends on a Thursday may keep a week 53, and this flag
            // allows that in the check below.
            if ((beginningOfYear == 4) || (endOfYear == 4))
                fourthIsFirst = true;

            //Calculate the week
            weekNum = (int)Math.Ceiling((day - (double)firstWeek) / 7);

            // A first partial week of four or more days (January 1 falls on Monday to Thursday)
            // counts as week 1, so every later week moves up by one. For example, 1 January 2024
            // is a Monday, so firstWeek is 7, Ceiling(-6/7) is 0, and this step makes it 1.
            if (firstWeek >= 4)
                weekNum++;

            // In other years, a week above 52 becomes week 1 of the next year.
            if ((weekNum > 52) && (fourthIsFirst == false))
                weekNum = 1;

            // Zero means the date falls in a short first week that belongs to the previous year.
            // For example, 1 January 2021 (a Friday) recurses to 31 December 2020, where firstWeek
            // is 5 and day 366 gives Ceiling(361/7)=52, plus one is 53. That 53 is kept because
            // 2020 ends on a Thursday.
            if (weekNum == 0)
                weekNum = GetWeekNumber(new DateTime(date.Year - 1, 12, 31));

            return weekNum;
        }

        /// <summary>
        /// Each of the seven DayOfWeek values has a case, so the empty starting value is returned
        /// only for an out-of-range cast.
        /// </summary>
        public static string GetNazivDanaHrv(DateTime dt)
        {
            string s = "";
            switch (dt.DayOfWeek)
            {
                case DayOfWeek.Monday: s = "ponedjeljak"; break;
                case DayOfWeek.Tuesday: s = "utorak"; break;
                case DayOfWeek.Wednesday: s = "srijeda"; break;
                case DayOfWeek.Thursday: s = "četvrtak"; break;
                case DayOfWeek.Friday: s = "petak"; break;
                case DayOfWeek.Saturday: s = "subota"; break;
                case DayOfWeek.Sunday: s = "nedjelja"; break;

            }
            return s;
        }

        /// <summary>
        /// Writes day, month and year with dashes and no zero padding, for example 7-3-2024.
        /// </summary>
        public static string myDateFormat(DateTime dt)
        {
            return
                dt.Day.ToString() + "-" + dt.Month.ToString() + "-" + dt.Year.ToString();
        }

        public static string toString_HR(DateTime d)
        {
            return "'" + d.Day.ToString() + "." + d.Month.ToString() + "." + d.Year.ToString() + "'";
            
        }

        public static string toString_HR(DateTime d, bool simple)
        {
            return d.Day.ToString() + "." + d.Month.ToString() + "." + d.Year.ToString();

        }

        /// <summary>
        /// Reads parts 0, 1 and 2 as day, month and year, so 7-3-2024 gives 7 March 2024 at
        /// midnight. Any failure is swallowed and the current local date and time is returned
        /// instead. Failures include null input, fewer than three parts, non-numbers and impossible
        /// dates such as 31-2-2024.
        /// </summary>
        public static DateTime fromMyFormat(string s)
        {
            DateTime dt = DateTime.Now;
            try
            {
                string[] sl = s.Split(new char[] { '-' });
                dt = new DateTime(int.Parse(sl[2]), int.Parse(sl[1]), int.Parse(sl[0])); //y, m, d
            }
            catch { }
            return dt;
        }

        /// <summary>
        /// Works like fromMyFormat with the year first, so 2024-03-07 gives 7 March 2024.
        /// </summary>
        public static DateTime fromMyFormatY_M_D(string s)
        {
            DateTime dt = DateTime.Now;
            try
            {
                string[] sl = s.Split(new char[] { '-' });
                dt = new DateTime(int.Parse(sl[0]), int.Parse(sl[1]), int.Parse(sl[2]));
            }
            catch { }
            return dt;
        }

        public static string GetNazivMjesecaHrv(DateTime dt)
        {
            return GetNazivMjesecaHrv(dt.Month);
        }

        public static string GetNazivMjesecaHrv(int i)
        {
            string s = "";
            switch (i)
            {
                case 1: s = "siječanj"; break;
                case 2: s = "veljača"; break;
                case 3: s = "ožujak"; break;
                case 4: s = "travanj"; break;
                case 5: s = "svibanj"; break;
                case 6: s = "lipanj"; break;
                case 7: s = "srpanj"; break;
                case 8: s = "kolovoz"; break;
                case 9: s = "rujan"; break;
                case 10: s = "listopad"; break;
                case 11: s = "studeni"; break;
                case 12: s = "prosinac"; break;

            }
            return s;
        }

        /// <summary>
        /// Milliseconds are appended without padding, so 5 ms shows as 5.
        /// </summary>
        public static string preciseTime()
        {
            DateTime t = DateTime.Now;
            return t.ToLongDateString() + " " + t.ToLongTimeString() + " " + t.Millisecond;
        }

        public static string shortForm(DateTime dt) {
            // This is also true for any future time, because its TotalHours is negative.
            if ((DateTime.Now - dt).TotalHours < 24){
                return dt.ToString("HH:mm");
            }

            if (dt.Date.Year == DateTime.Now.Year)
            {
                return dt.ToString("dd MMM");
            }
            else
            {
                return dt.ToString("dd.MM.yyyy");
            }
        }
    }
}
