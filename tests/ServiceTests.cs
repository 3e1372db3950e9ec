/*
 * Tests logging, mail and upload handling, each running its checks inside a request hosted by
 * Site.Run. Logging writes rows and reads them back through LogRepository, then breaks the site
 * settings file for a moment to check that a failing settings load still leaves the log files
 * usable. Mail starts a small SMTP listener on a background thread before the request, lets
 * MailSender send three messages, and then checks the .eml files the listener saved into the
 * site's mail folder. Uploads posts a hand-built multipart body and moves the same posted file
 * twice to check file-name cleaning and collision handling.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Brettle.Web.NeatUpload;
using CMS.DAL.Factories;
using Xunit;

namespace CMS.Util.Tests
{
    /// <summary>Logging, mail and uploads.</summary>
    public class ServiceTests
    {
        [Fact]
        public void Logging()
        {
            Site.Run(p =>
            {
                Logger.Log(1, "TEST", "direct");
                // The assertion below expects this call to add no TEST row, because no user is set
                // on the request yet.
                Logger.Log("TEST", "nobody is logged in");
                Site.LogIn("2");
                Logger.Log("TEST", "current user");
                // The expected array lists the rows in logging order, user 1 before user 2.
                Log[] logs = LogRepository.Current.Search("Type='TEST'", "Id").Cast<Log>().ToArray();
                Assert.Equal(new[] { "1 direct", "2 current user" }, logs.Select(l => l.UserId + " " + l.Message));
                // Both bounds use local time, so the stored timestamp must be local time and
                // written less than a minute ago.
                Assert.InRange(logs[0].DateTime, DateTime.Now.AddMinutes(-1), DateTime.Now);
                // Settings that don't parse are logged while they load, and the message itself
                // reads the settings: however that ends, the log must not stay open.
                string settings = p.Server.MapPath("~/App_Data/websites.xml");
                string xml = File.ReadAllText(settings);
                // "<websites>" has no closing tag, so it is not well-formed XML and loading the
                // settings fails.
                File.WriteAllText(settings, "<websites>");
                // Parsed settings are cached under a key that ends in the request host; removing
                // the entry forces the next read to parse the broken file.
                HttpContext.Current.Cache.Remove("Zalnodor:WebsiteSettings:Cache127.0.0.1");
                try
                {
                    // Either outcome passes here: a value comes back, or the IOException caught
                    // below is thrown; any other exception fails the test.
                    Assert.NotNull(Configuration.Settings.WebsiteName);
                }
                catch (IOException) { }
                finally
                {
                    // The restore happens in finally, and the cache is cleared a second time, so
                    // later code in this run and later tests never see the broken parse.
                    File.WriteAllText(settings, xml);
                    HttpContext.Current.Cache.Remove("Zalnodor:WebsiteSettings:Cache127.0.0.1");
                }
                Logger.PublishException(new InvalidOperationException("boom"));
                // The expected text starts with the site name read from the restored settings,
                // which shows the settings load again after the restore.
                Assert.Contains("Example site \r\nMessage: boom", File.ReadAllText(p.Server.MapPath("~/exceptions.log")));
                Logger.simpleLog("hello");
                Assert.Contains("CMS.Util.Logger > hello", File.ReadAllText(p.Server.MapPath("~/simple.log")));
            });
        }

        /// <summary>
        /// The SMTP server that the site's web.config names for Mono: it writes each message it
        /// receives, envelope and all, into the mail folder.
        /// </summary>
        private static void ReceiveMail(TcpListener listener)
        {
            // One client is served at a time, and connections are accepted until the listener
            // stops.
            while (true)
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    // SMTP lines end in CRLF, and AutoFlush sends each reply at once because the
                    // client waits for it before sending its next command.
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                    StringBuilder mail = new StringBuilder();
                    // True from the DATA command until the lone "." line that ends the message
                    // text.
                    bool data = false;
                    writer.WriteLine("220 localhost");
                    // Every line, commands included, is appended, so the saved file holds the
                    // envelope commands as well as the headers; ReadLine returns null when the
                    // client closes.
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        mail.AppendLine(line);
                        string reply = "250 ok";
                        if (data)
                        {
                            // Message lines get no reply; the "." line ends the data and falls
                            // through to the 250 reply.
                            data = line != ".";
                            if (data) continue;
                        }
                        else if (line.StartsWith("DATA"))
                        {
                            data = true;
                            reply = "354 go ahead";
                        }
                        else if (line.StartsWith("QUIT"))
                        {
                            // The file is written before the 221 reply is sent, so each message is
                            // on disk by the time the sender's QUIT returns; each connection gets
                            // its own Guid-named file.
                            File.WriteAllText(Path.Combine(Site.Dir, "App_Data", "mail", Guid.NewGuid() + ".eml"), mail.ToString());
                            reply = "221 bye";
                        }
                        writer.WriteLine(reply);
                    }
                }
        }

        [Fact]
        public void Mail()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 2525);
            listener.Start();
            // The listener runs before Site.Run so the mail sent inside the request finds a
            // server; the background flag keeps this endless loop from holding the process open.
            new Thread(() => ReceiveMail(listener)) { IsBackground = true }.Start();
            Site.Run(p =>
            {
                MailSender.Send("To the webmaster", "body");
                MailSender.SendTo("To someone", "body", "someone@example.org");
                Assert.True(MailSender.SendToVer2("Version 2", "body", "other@example.org"));
                Assert.True(MailSender.isEmail("someone@example.org"));
                Assert.False(MailSender.isEmail("someone@"));
            });
            listener.Stop();
            // Every file in the mail folder is read, so the checks below look for matching
            // messages rather than an exact count.
            string[] mails = Directory.GetFiles(Path.Combine(Site.Dir, "App_Data", "mail")).Select(File.ReadAllText).ToArray();
            Assert.Contains(mails, m => m.Contains("Subject: To the webmaster") && m.Contains("To: webmaster@example.org") && m.Contains("From: webmaster@example.org"));
            Assert.Contains(mails, m => m.Contains("Subject: To someone") && m.Contains("To: someone@example.org") && m.Contains("From: webmaster@example.org"));
            Assert.Contains(mails, m => m.Contains("Subject: Version 2") && m.Contains("To: other@example.org") && m.Contains("From: cms@example.org"));
        }

        [Fact]
        public void Uploads()
        {
            // One part named "file" with a space in its file name and the content "uploaded"; the
            // boundary XYZ matches the content type passed to Run.
            byte[] body = Encoding.ASCII.GetBytes("--XYZ\r\nContent-Disposition: form-data; name=\"file\"; filename=\"my photo.txt\"\r\nContent-Type: text/plain\r\n\r\nuploaded\r\n--XYZ--\r\n");
            Site.Run(p =>
            {
                // The ID matches the form field name, so the control is tied to the posted part.
                InputFile input = new InputFile { ID = "file" };
                p.Controls.Add(input);
                // Both overloads move the same posted file into "docs"; the space becomes an
                // underscore, and the second move gets "my_photo1.txt" because the first already
                // took the name.
                myFileInfo first = UploadHelper.MoveInputFile(ref input, "docs");
                HttpPostedFile posted = p.Request.Files["file"];
                myFileInfo second = UploadHelper.MoveInputFile(ref posted, "docs");
                Assert.Equal("~/upload/docs/", first.ASPNetFolder);
                Assert.Equal(new[] { "my_photo.txt", "my_photo1.txt" }, new[] { first.FileName, second.FileName });
                Assert.Equal("uploaded", File.ReadAllText(p.Server.MapPath(first.FullASPNetFileName)));
                Assert.Equal("uploaded", File.ReadAllText(p.Server.MapPath(second.FullASPNetFileName)));
            }, "multipart/form-data; boundary=XYZ", body);
        }
    }
}
