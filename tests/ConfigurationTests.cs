/*
 * Runs the title lookup and configuration code inside Site.Run, whose argument p gives Server and
 * Session. The translation test edits the titles XML files and a user's CMSTranslations column,
 * then polls until lookups show the change, so titles must reload while the site keeps running;
 * each edit is undone in a finally block so later tests start from the original data. The settings
 * test swaps HttpContext.Current to see the website settings follow the request's host.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Web;
using Xunit;

namespace CMS.Util.Tests
{
    /// <summary>Translations, settings and configuration.</summary>
    public class ConfigurationTests
    {
        /// <summary>A request of the same site under a host that no website names.</summary>
        private class OtherHost : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// Page, empty query and a discarded output writer; only the server name below differs
            /// from a normal request.
            /// </summary>
            public OtherHost() : base("Test.aspx", "", TextWriter.Null) { }
            public override string GetServerName() { return "other.example"; }
        }

        [Fact]
        public void Translations()
        {
            Site.Run(p =>
            {
                Assert.Equal("Site structure", Titles.getTitle("CMS:Structure"));
                Assert.Equal("Welcome to the example site", TitlesWeb.getTitle("Welcome"));
                Assert.IsType<NameValueCollection>(HttpContext.Current.Cache["CMS:Titles"]);
                string file = p.Server.MapPath("~/App_Data/web-titles.xml");
                string titles = File.ReadAllText(file);
                File.WriteAllText(file, titles.Replace("Welcome to the example site", "Welcome back"));
                try
                {
                    // Polls up to 50 times with 100 ms pauses, about 5 seconds, because the edited
                    // file is expected to show up in some later lookup, not necessarily the next
                    // one.
                    for (int i = 0; i < 50 && TitlesWeb.getTitle("Welcome") != "Welcome back"; i++)
                        Thread.Sleep(100);
                    Assert.Equal("Welcome back", TitlesWeb.getTitle("Welcome"));
                }
                finally
                {
                    // Puts the original text back even when the assertion fails, so other tests
                    // see the usual welcome title.
                    File.WriteAllText(file, titles);
                }

                string userFile = p.Server.MapPath("~/App_Data/user-titles.xml");
                File.WriteAllText(userFile, "<titles><item key=\"CMS:Pages\" value=\"Stranice\" /><item key=\"Welcome\" value=\"Dobrodosli\" /></titles>");
                // Points the column of user 2 at a file that does not exist, so the first lookups
                // below must fall back to the site's own titles.
                Site.Sql("UPDATE [User] SET CMSTranslations = '~/App_Data/missing.xml' WHERE Id = 2");
                try
                {
                    Site.LogIn("2");
                    Assert.Equal("Pages", Titles.getTitle("CMS:Pages"));
                    Assert.Equal("Welcome to the example site", TitlesWeb.getTitle("Welcome", true));
                    // Cleared before the column changes, so the lookups that follow find nothing
                    // the earlier ones left in the session.
                    p.Session.Clear();
                    Site.Sql("UPDATE [User] SET CMSTranslations = '~/App_Data/user-titles.xml' WHERE Id = 2");
                    Assert.Equal("Stranice", Titles.getTitle("CMS:Pages"));
                    Assert.Equal("Dobrodosli", TitlesWeb.getTitle("Welcome", true));
                    File.WriteAllText(userFile, File.ReadAllText(userFile).Replace("Stranice", "Sve stranice"));
                    for (int i = 0; i < 50 && Titles.getTitle("CMS:Pages") != "Sve stranice"; i++)
                        Thread.Sleep(100);
                    Assert.Equal("Sve stranice", Titles.getTitle("CMS:Pages"));
                }
                finally
                {
                    // Resets the column so later tests get the default titles; user-titles.xml
                    // itself stays on disk.
                    Site.Sql("UPDATE [User] SET CMSTranslations = '' WHERE Id = 2");
                }
            });
        }

        [Fact]
        public void MissingTitlesFallBackToTheirKey()
        {
            Site.Run(p =>
            {
                // A missing key comes back as its text after "CMS:", for both classes and with or
                // without the second argument.
                Assert.Equal("Missing", Titles.getTitle("CMS:Missing"));
                Assert.Equal("Missing", Titles.getTitle("CMS:Missing", false));
                Assert.Equal("Nowhere", TitlesWeb.getTitle("CMS:Nowhere"));
            });
        }

        [Fact]
        public void SettingsAndConfiguration()
        {
            Site.Run(p =>
            {
                Assert.Equal("~/App_Data/web-titles.xml", Configuration.WebTitlesFile);
                Assert.True(Configuration.MSSqlType);
                Assert.False(Configuration.AccessType);
                Assert.Equal("~/exceptions.log", Configuration.EXCEPTION_LOG);
                Assert.Equal(new[] { "", "", "", "", "" }, new[] { Configuration.ConnNews, Configuration.ConnGallery, Configuration.ConnEvents, Configuration.ConnProduct, Configuration.GalleryModuleBasePath });
                // Run before TitlesXMLDocument is read, which then comes back resolved under the
                // application root "/".
                Configuration.runtimeResolve("/");
                Assert.Equal("/App_Data/cms-titles.xml", Configuration.TitlesXMLDocument);
                Assert.Equal("Example site", Configuration.Settings.WebsiteName);
                Assert.Equal("Main", Configuration.Settings.StartingCMSStructure);
                Assert.Equal(1, Configuration.Settings.LanguageId);
                Assert.False(Configuration.Settings.UrlRewriting);
                Assert.Equal("/upload/", WebsiteSettings.Settings.UploadedImagePath);
                HttpContext page = HttpContext.Current;
                // A context built on OtherHost makes the settings lookup see another host, so
                // WebsiteName is expected to be ""; the finally restores the original context for
                // the asserts after it.
                HttpContext.Current = new HttpContext(new OtherHost());
                try
                {
                    Assert.Equal("", Configuration.Settings.WebsiteName);
                }
                finally
                {
                    HttpContext.Current = page;
                }
                Assert.Equal("Example site", Configuration.Settings.WebsiteName);
                Assert.Equal("/img/a.gif", Configuration.resolveUrl("~/img/a.gif"));
                Assert.Equal("/img/a.gif", Configuration.resolveUrl("~/img/a.gif", HttpContext.Current));
                // A path without "~" is returned unchanged, while resolveUrlAdvanced below gives
                // an absolute URL on the test host for both the relative and the "~/" form.
                Assert.Equal("a.gif", Configuration.resolveUrl("a.gif"));
                Assert.Equal("http://127.0.0.1/img/a.gif", Configuration.resolveUrlAdvanced("img/a.gif"));
                Assert.Equal("http://127.0.0.1/img/a.gif", Configuration.resolveUrlAdvanced("~/img/a.gif"));
                WebConfig dal = new WebConfig("CMS/DAL");
                WebConfig cms = new WebConfig("CMS/Postavke");
                Assert.Equal("sqlclient", dal["clientType"]);
                Assert.Equal("~/App_Data/websites.xml", cms.Value("SettingsXMLDocument"));
                // A section path missing from the configuration throws at construction, not when a
                // key is read.
                Assert.Throws<ConfigurationErrorsException>(() => new WebConfig("CMS/Missing"));
            });
        }
    }
}
