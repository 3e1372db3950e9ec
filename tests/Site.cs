/*
 * Hosts a temporary copy of the example site in its own ASP.NET application domain and runs test
 * lambdas inside real requests to it. Create builds the copy once: site files, the test DLLs in
 * bin, an absolute mail path in web.config, a Test.aspx page and a SQLite database made from
 * schema and seed scripts. Run passes only the lambda's type and method name across the domain
 * boundary to Process, which puts the method in TestPage's static fields, processes a request and
 * waits for it to end. TestPage.OnLoad calls the method with the page and records any failure; Run
 * rethrows it in the tests' domain. Parallel test runs are turned off because all tests share one
 * host, one database and those static fields.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CMS.Util.Tests
{
    /// <summary>
    /// A copy of the example site with a fresh SQLite database, hosted in-process by ASP.NET.
    /// Run executes a test inside a real request to Test.aspx and returns the rendered page.
    /// </summary>
    public class Site : MarshalByRefObject
    {
        /// <summary>
        /// Set only in the tests' domain; the hosted domain has its own statics and reads the path
        /// from HttpRuntime instead.
        /// </summary>
        private static string dir;
        /// <summary>
        /// A proxy to the Site instance living in the hosted domain, created on the first Run and
        /// reused by every later one.
        /// </summary>
        private static Site host;

        /// <summary>The site's folder, in the tests' domain and in the site's own.</summary>
        public static string Dir
        {
            get { return HostingEnvironment.IsHosted ? HttpRuntime.AppDomainAppPath : dir ?? (dir = Create()); }
        }

        private static string Create()
        {
            string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site");
            string dir = Path.Combine(Path.GetTempPath(), "cms-util-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            Directory.CreateDirectory(Path.Combine(dir, "App_Data", "mail"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                File.Copy(file, dir + file.Substring(source.Length));
            // The test assembly and its dependencies go into bin so the hosted domain can load
            // Site, TestPage and the library under test.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(file, Path.Combine(dir, "bin", Path.GetFileName(file)));
            string config = Path.Combine(dir, "web.config");
            // The quoted relative mail path becomes an absolute one, so mail written through that
            // setting lands in this copy's mail folder.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"App_Data/mail\"", "\"" + Path.Combine(dir, "App_Data", "mail") + "\""));
            File.WriteAllText(Path.Combine(dir, "Test.aspx"), "<%@ Page Language=\"C#\" Inherits=\"CMS.Util.Tests.TestPage\" %>");
            // Set before the Sql calls, because Sql reads Dir, which would otherwise call Create
            // again.
            Site.dir = dir;
            // The schema must be loaded before the seed rows that fill it.
            Sql(".read schema.sql");
            Sql(".read seed.sql");
            return dir;
        }

        public static string Run(Action<Page> test)
        {
            return Run(test, null, null);
        }

        /// <summary>A request with a body is a POST of that body.</summary>
        public static string Run(Action<Page> test, string contentType, byte[] body)
        {
            if (host == null)
                host = (Site)ApplicationHost.CreateApplicationHost(typeof(Site), "/", Dir);
            // Only strings cross the boundary, and the method is looked up again in the hosted
            // domain; a lambda that captures locals would run on a fresh instance of its declaring
            // type, so input must go through contentType and body instead.
            string[] result = host.Process(test.Method.DeclaringType.AssemblyQualifiedName, test.Method.Name, contentType, body);
            // result[1] holds either the test's exception text or the output of a page that did
            // not return 200.
            if (result[1] != null)
                throw new Xunit.Sdk.XunitException(result[1]);
            return result[0];
        }

        /// <summary>Runs SQL on the site's database.</summary>
        public static void Sql(string sql)
        {
            // -init /dev/null stops sqlite3 from reading a user start-up file; the SQL sits inside
            // double quotes, so it must not contain any; the working directory lets cms.db and the
            // .read scripts resolve.
            System.Diagnostics.Process sqlite = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("sqlite3", "-init /dev/null cms.db \"" + sql + "\"") { WorkingDirectory = Path.Combine(Dir, "App_Data"), UseShellExecute = false });
            sqlite.WaitForExit();
            Assert.Equal(0, sqlite.ExitCode);
        }

        public static void LogIn(string userId)
        {
            // Sets the user for the current request only.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(userId), new string[0]);
        }

        public string[] Process(string typeName, string methodName, string contentType, byte[] body)
        {
            Type type = Type.GetType(typeName);
            // The flags find the method whether it is static or instance, public or not.
            TestPage.Test = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            // Instance methods need a target; passing true to Activator allows a non-public
            // constructor.
            TestPage.Target = TestPage.Test.IsStatic ? null : Activator.CreateInstance(type, true);
            // The statics outlive each request in the hosted domain, so an old failure must be
            // cleared first.
            TestPage.Failure = null;
            StringWriter writer = new StringWriter();
            Request request = new Request(writer, contentType, body);
            // ProcessRequest can return before the request finishes, so the wait on Done, which
            // EndOfRequest sets, is what makes the output complete.
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne();
            // A test failure takes priority; otherwise a status other than 200 turns the rendered
            // output into the error.
            string error = TestPage.Failure ?? (request.Status == 200 ? null : writer.ToString());
            return new string[] { writer.ToString(), error };
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the proxy held in the host field from expiring between test runs.
            return null;
        }

        private class Request : SimpleWorkerRequest
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public int Status;
            private readonly string contentType;
            private readonly byte[] body;

            public Request(TextWriter writer, string contentType, byte[] body) : base("Test.aspx", "", writer)
            {
                this.contentType = contentType;
                this.body = body;
            }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            /// <summary>
            /// The whole body is handed over at once, so ASP.NET never asks to read more of it.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; base.SendStatus(statusCode, statusDescription); }
            public override void EndOfRequest() { base.EndOfRequest(); Done.Set(); }

            public override string GetKnownRequestHeader(int index)
            {
                // Content type and length are reported only for POSTs; ASP.NET needs both to parse
                // the multipart body into form fields and files.
                if (body != null && index == HeaderContentType) return contentType;
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }
    }

    public class TestPage : Page
    {
        /// <summary>
        /// Static because ASP.NET creates the page instance itself; Process sets these before each
        /// request.
        /// </summary>
        public static MethodInfo Test;
        public static object Target;
        public static string Failure;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                // The page is the only argument, matching the Action<Page> that Run received.
                Test.Invoke(Target, new object[] { this });
            }
            catch (TargetInvocationException ex)
            {
                // Invoke wraps the test's exception, and the inner one carries the assertion
                // message; catching it lets the page finish with status 200, so Failure is the
                // only route the error takes back to Run.
                Failure = ex.InnerException.ToString();
            }
        }
    }
}
