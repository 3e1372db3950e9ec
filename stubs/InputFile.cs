// Stand-in for NeatUpload's InputFile (Brettle.Web.NeatUpload), which no reachable registry
// serves. It holds only the members that CMS.Util calls: a file input whose posted file can be
// moved to a path on disk.
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Brettle.Web.NeatUpload
{
    public enum MoveToOptions { None, Overwrite }

    public class InputFile : WebControl
    {
        private HttpPostedFile PostedFile
        {
            get { return Context.Request.Files[UniqueID]; }
        }

        public string FileName
        {
            get { return PostedFile.FileName; }
        }

        public void MoveTo(string path, MoveToOptions options)
        {
            if (options != MoveToOptions.Overwrite && File.Exists(path))
                throw new IOException(path + " already exists.");
            PostedFile.SaveAs(path);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"file\" name=\"{0}\" />", UniqueID);
        }
    }
}
