/*
 * Tests the string, escaping, hashing, date, sorting, compression, session and cache helpers. Most
 * checks run outside any request; only XmlFileHelper, SessionHelper and CacheHelper are also used
 * inside Site.Run, where an HttpContext exists. SessionHelper is called once outside a request to
 * show it still returns the factory's value there.
 */
using System;
using System.Collections;
using System.Text;
using CMS.Util.Helper;
using Xunit;

namespace CMS.Util.Tests
{
    /// <summary>Text, dates and data.</summary>
    public class TextTests
    {
        [Fact]
        public void TextDatesAndData()
        {
            // A part that does not parse as a number becomes 0 instead of failing.
            Assert.Equal(new[] { 1, 0, 3 }, StringHelper.ParseSplitted("1,x,3", ','));
            Assert.Equal(new[] { "a", "b" }, StringHelper.Splitted("a;b", ';'));
            Assert.Equal("[a]", StringHelper.PrefixSuffix("[", "a", "]"));
            Assert.Equal("", StringHelper.PrefixSuffix("[", "", "]"));
            // ForDb trims, doubles the single quote and then HTML-encodes, so the doubled quote
            // appears as two &#39;; ForUI reverses both steps.
            Assert.Equal("a&#39;&#39;b &lt;i&gt;", Prepare.ForDb(" a'b <i> "));
            Assert.Equal("a'b & c", Prepare.ForUI("a''b &amp; c"));
            Assert.Equal("a'b <i>", Prepare.ForUI(Prepare.ForDb(" a'b <i> ")));
            // Non-numeric text and null both give 0.
            Assert.Equal(new[] { 12, 0, 0 }, new[] { Prepare.ForDb_int("12"), Prepare.ForDb_int("x"), Prepare.ForDb_int((string)null) });
            // Only the file name is kept, with its space turned into an underscore.
            Assert.Equal("my_file.jpg", Prepare.FilenameForDisk("/tmp/x/my file.jpg"));
            // Text that does not parse as a date gives DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, Prepare.ForDb_Date("never"));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Encryption.MD5Hash("abc"));
            // Different non-ASCII letters must give different hashes.
            Assert.NotEqual(Encryption.MD5Hash("č"), Encryption.MD5Hash("ć"));
            Assert.Equal("čšž", Encryption.Base64Decode(Encryption.Base64Encode("čšž")));

            DateTime date = new DateTime(2024, 3, 7, 9, 5, 3, 42);
            // Month/day/year without zero padding for the date or time parts, and milliseconds as
            // three digits: 9:05:03.042 becomes 9:5:3.042.
            Assert.Equal("3/7/2024 9:5:3.042", DateTimeHelper.sqlDateTimeFormat(date));
            Assert.Equal("7-3-2024", DateTimeHelper.myDateFormat(date));
            // Parsing gives midnight of that day, so the result is compared with date.Date.
            Assert.Equal(date.Date, DateTimeHelper.fromMyFormat("7-3-2024"));
            Assert.Equal(date.Date, DateTimeHelper.fromMyFormatY_M_D("2024-3-7"));
            // Without the flag the date comes wrapped in single quotes.
            Assert.Equal("'7.3.2024'", DateTimeHelper.toString_HR(date));
            Assert.Equal("7.3.2024", DateTimeHelper.toString_HR(date, true));
            // 7 March 2024 is a Thursday, and the names are Croatian.
            Assert.Equal("četvrtak ožujak", DateTimeHelper.GetNazivDanaHrv(date) + " " + DateTimeHelper.GetNazivMjesecaHrv(date));
            // These expectations, like the edge cases below, match ISO 8601 week numbering.
            Assert.Equal(10, DateTimeHelper.GetWeekNumber(date));

            string[] words = { "a", "abc", "ab" };
            // The comparer sorts longest first.
            Array.Sort(words, new StringLengthComparer());
            Assert.Equal(new[] { "abc", "ab", "a" }, words);
            byte[] state = Encoding.UTF8.GetBytes(new string('x', 1000));
            byte[] compressed = ViewStateCompressor.Compress(state);
            // A thousand identical bytes must shrink below 100 bytes and inflate back unchanged.
            Assert.True(compressed.Length < 100);
            Assert.Equal(state, ViewStateCompressor.Inflate(compressed));
            // With no request there is nothing to store the value in, and the factory's result is
            // returned.
            Assert.Equal("outside", new SessionHelper().Get<string>("key", () => "outside"));

            Site.Run(p =>
            {
                Assert.Equal("Welcome", XmlFileHelper.Open("~/App_Data/web-titles.xml").SelectSingleNode("titles/item/@key").Value);
                Assert.Null(XmlFileHelper.Open("~/App_Data/none.xml"));
                SessionHelper session = new SessionHelper();
                Assert.Equal("first", session.Get<string>("key", () => "first"));
                // The key is already stored, so the second factory is ignored.
                Assert.Equal("first", session.Get<string>("key", () => "second"));
                p.Session["key"] = 5;
                // The stored value is not a string, so the factory's result is returned instead.
                Assert.Equal("third", session.Get<string>("key", () => "third"));
                CacheHelper cache = new CacheHelper();
                Assert.Equal("first", cache.Get<string>("text-test", () => "first"));
                Assert.Equal("first", cache.Get<string>("text-test", () => "second"));
                // A factory that returns null gives null back.
                Assert.Null(cache.Get<string>("null-test", () => null));
            });
        }

        [Fact]
        public void WeekNumbersAtYearEdges()
        {
            Assert.Equal(1, DateTimeHelper.GetWeekNumber(new DateTime(2024, 1, 1)));
            Assert.Equal(53, DateTimeHelper.GetWeekNumber(new DateTime(2020, 12, 31)));
            Assert.Equal(53, DateTimeHelper.GetWeekNumber(new DateTime(2021, 1, 1)));
            Assert.Equal(1, DateTimeHelper.GetWeekNumber(new DateTime(2019, 12, 30)));
        }

        [Fact]
        public void SummariesAndJoins()
        {
            string text = new string('a', 250) + "bc def";
            // The text is cut at the first space at or after the limit and "..." is added; here it
            // keeps the 250 a's plus "bc".
            Assert.Equal(new string('a', 250) + "bc...", StringHelper.Sazetak(text));
            // With no space after the limit the whole text is kept, while "ab cd ef" breaks at its
            // space at index 5.
            Assert.Equal("abcdef", StringHelper.Sazetak("abcdef", 3));
            Assert.Equal("ab cd...", StringHelper.Sazetak("ab cd ef", 3));
            Assert.Equal("short", StringHelper.Sazetak("short"));
            // Whitespace-only items are dropped while other items keep their spaces; one item gets
            // no separator and an empty list gives "".
            Assert.Equal("a;b ", StringHelper.myJoin(new ArrayList { "a", " ", "b " }, ";"));
            Assert.Equal("a;b ", StringHelper.myJoin(new[] { "a", " ", "b " }, ";"));
            Assert.Equal("x", StringHelper.myJoin(new[] { "x" }, ";"));
            Assert.Equal("", StringHelper.myJoin(new ArrayList(), ";"));
        }
    }
}
