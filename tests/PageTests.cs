/*
 * Tests page-level helpers inside Site.Run, which returns the HTML of the run so it can be checked
 * after the lambda. They cover CMSContainer content and modules, including the error box and log
 * entry for a module that fails to load, image tag and thumbnail paths, and the helpers that set
 * focus and fill and select drop-down lists. The drop-down test reads the roles table and expects
 * exactly the two roles it lists.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CMS.DAL.Factories;
using Xunit;

namespace CMS.Util.Tests
{
    /// <summary>The page content container, image tags and form helpers.</summary>
    public class PageTests
    {
        [Fact]
        public void PageContentContainer()
        {
            string html = Site.Run(p =>
            {
                // The ID reappears in the wrapper's id and in t= and n= of its rel attribute.
                CMSContainer container = new CMSContainer { ID = "main" };
                p.Controls.Add(container);
                container.Content = "<img src=\"/img/a.jpg\" />";
                Assert.True(container.HasContent);
                Assert.Equal("/img/a.jpg", container.ImageSrc);
                // Parameters are "name=value" pairs split on ";"; the module is expected to print
                // them as "title: News" and "count: 3".
                container.addCMSModule("~/Module.ascx", "Title=News;Count=3");
                // Set after the content, yet the wrapper div still appears in the output, so these
                // count when the page renders.
                Site.LogIn("1");
                p.Session["ADMIN"] = true;
            });
            Assert.Contains("<div class=\"cms-wrapper\" id=\"cms-wrapper-prefixmain\" rel=\"r=0&s=0&c=0&empty=1&t=main&n=main\"><img src=\"/img/a.jpg\" />", html);
            Assert.Contains("<li>title: News</li>", html);
            Assert.Contains("<li>count: 3</li>", html);
        }

        [Fact]
        public void ModulesThatDoNotLoadShowAnErrorBox()
        {
            string html = Site.Run(p =>
            {
                CMSContainer container = new CMSContainer();
                p.Controls.Add(container);
                // A control that cannot load does not throw: it goes to exceptions.log and shows
                // as an error box with the parameters HTML-encoded, "<b>" becoming "&lt;b&gt;".
                container.addCMSModule("~/Missing.ascx", "a=<b>");
                // A parameter with no "=" behaves otherwise: IndexOutOfRangeException escapes
                // addCMSModule.
                Assert.Throws<IndexOutOfRangeException>(() => container.addCMSModule("~/Module.ascx", "broken"));
                Assert.False(container.HasContent);
                Assert.Contains("/Missing.ascx", File.ReadAllText(p.Server.MapPath("~/exceptions.log")));
            });
            Assert.Contains("<b>ERROR IN MODULE</b>:<br/>Value: ~/Missing.ascx<br/>Params: a=&lt;b&gt;<br/>Exception: System.Web.HttpException</div>", html);
            Assert.DoesNotContain("cms-wrapper", html);
        }

        [Fact]
        public void ImageTagsAndPaths()
        {
            Site.Run(p =>
            {
                // The folder goes in front of the file name: "~/img/a.jpg" with "thumbs" gives
                // "/img/thumbs/a.jpg"; a path without "~" is returned as given.
                Assert.Equal("/img/thumbs/a.jpg", ImageHelper.getFilePath("~/img/a.jpg", "thumbs", p));
                Assert.Equal("a.jpg", ImageHelper.getFilePath("a.jpg", "thumbs", p));
                Assert.Equal("<img src=\"a.jpg\" border=\"0\" alt=\"\" />", ImageHelper.renderTag("a.jpg"));
                Assert.Equal("<img src=\"a.jpg\" alt=\"\" />", ImageHelper.renderTag("a.jpg", -1));
                // Width and height are written only when passed; border -1 omits the attribute and
                // "" as folder leaves the path alone.
                Assert.Equal("<img src=\"/img/t/a.jpg\" width=\"20\" height=\"10\" border=\"1\" alt=\"\" />", ImageHelper.renderTag("~/img/a.jpg", "t", 1, p, 20, 10));
                Assert.Equal("<img src=\"/img/a.jpg\" border=\"0\" alt=\"\" />", ImageHelper.renderTag("~/img/a.jpg", "", 0, p));
                Assert.Equal("<img src=\"/img/t/a.jpg\" alt=\"\" />", ImageHelper.renderTag("~/img/a.jpg", "t", -1));
                Assert.Equal("/admin/utils/browser/thumb.aspx?filename=%2fimg%2fa.jpg", ImageHelper.imageThumb("~/img/a.jpg", 100, 80));
                string thumb = Encryption.MD5Hash("/img/a.jpg") + "x100x80.jpg";
                // An empty file is enough: once a file named by the MD5 of the path plus
                // "x100x80.jpg" exists in images/TEMP, its URL replaces the thumb.aspx one.
                File.WriteAllText(Path.Combine(FileHelper.PhysicalDirectory("~/images/TEMP"), thumb), "");
                Assert.Equal("/images/TEMP/" + thumb, ImageHelper.imageThumb("~/img/a.jpg", 100, 80));
            });
        }

        [Fact]
        public void FormHelpers()
        {
            string html = Site.Run(p =>
            {
                HtmlForm form = new HtmlForm { ID = "form" };
                p.Controls.Add(form);
                TextBox box = new TextBox { ID = "name" };
                form.Controls.Add(box);
                FormHelper.SetFocus(box);

                DropDownList roles = new DropDownList();
                // true puts a "-" item with value 0 ahead of the roles read from the database.
                DropDownHelper.fillDropDownList(ref roles, RolesRepository.Current.GetAll(), true);
                Assert.Equal(new[] { "-:0", "Administrator:1", "Editor:2" }, roles.Items.Cast<ListItem>().Select(i => i.Text + ":" + i.Value));
                DropDownHelper.SelectByText(ref roles, "Editor");
                Assert.Equal("2", roles.SelectedValue);
                DropDownHelper.SelectByValue(ref roles, "1");
                Assert.Equal("Administrator", roles.SelectedItem.Text);
                // A value with no matching item gives false and leaves no item selected.
                Assert.False(FormHelper.SelectDropDownListByValue(roles, "9"));
                Assert.Equal(-1, roles.Items.Cast<ListItem>().ToList().FindIndex(i => i.Selected));

                DropDownList letters = new DropDownList();
                DropDownHelper.fillDropDownList(ref letters, new ArrayList { new ListItem("Alpha", "A"), new ListItem("Beta", "B") }, "Value", "Text", true);
                // Matching is case-sensitive unless CaseInsensitive is passed, so "b" finds "B"
                // only in the second call.
                Assert.False(FormHelper.SelectDropDownListByValue(letters, "b"));
                Assert.True(FormHelper.SelectDropDownListByValue(letters, "b", FormHelper.CompareCaseKind.CaseInsensitive));
                Assert.Equal("Beta", letters.SelectedItem.Text);

                HtmlSelect select = new HtmlSelect();
                select.Items.Add(new ListItem("x", "1"));
                select.Items.Add(new ListItem("y", "2"));
                DropDownHelper.SelectByValue(ref select, "2");
                Assert.Equal(1, select.SelectedIndex);
            });
            Assert.Contains("document.form['name'].focus();", html);
        }
    }
}
