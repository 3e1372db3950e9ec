/*
 * Plain data holders. One keeps a file location both as a file-system folder and as an ASP.NET
 * virtual folder, one describes a link with its display and navigation flags, and one holds image
 * dimensions that convert to and from text such as 640x480. Properties are simple get/set pairs
 * over private fields; only the combined file names and the dimension text are computed.
 */
using System;
using System.Data.SqlClient;
using System.Net.NetworkInformation;

using System.Web;
using System.Web.Security;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Xml.Xsl;



namespace CMS.Util
{
    public class myFileInfo
    {
        string folder;
        public string FullFileName
        {
            // The folder and file name are concatenated with no separator added, so the folder
            // must end with one. An unset folder yields just the file name.
            get { return folder + filename; }
        }

        string folder_with_tilda;
        public string FullASPNetFileName
        {
            // The same rule applies to the virtual folder, so ~/img/ plus a.jpg gives ~/img/a.jpg.
            get { return folder_with_tilda + filename; }
        }

        public string FileSystemFolder
        {
            get { return folder; }
            set { folder = value; }
        }

        public string ASPNetFolder
        {
            get { return folder_with_tilda; }
            set { folder_with_tilda = value; }
        }

        string filename;
        public string FileName
        {
            get { return filename; }
            set { filename = value; }
        }
    }

    /// <summary>
    /// Every property is an unchecked get/set over its own field. The public _id int field is
    /// separate from the string Id property.
    /// </summary>
    public class myLink
    {
        string url;
        string url_no_rewrite;
        string name;
        bool current;
        string target;
        string filename;
        string id;
        string short_name;
        int node_id;
        public int _id;

        string _substyle;
        string _css_class;

        bool has_children;

        public bool HasChildren
        {
            get { return has_children; }
            set { has_children = value; }
        }
        bool _nodeInPath;
        public bool NodeInPath {
            get { return _nodeInPath; }
            set { _nodeInPath = value; }
        }

        bool _needsAuthentication;

        public bool NeedsAuthentication
        {
            get { return _needsAuthentication; }
            set { _needsAuthentication = value; }
        }

        

        public int NodeId
        {
            get { return node_id; }
            set { node_id = value; }
        }

        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        public string ShortName
        {
            get { return short_name; }
            set { short_name = value; }
        }

        public string UrlNoRewrite
        {
            get { return url_no_rewrite; }
            set { url_no_rewrite = value; }
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public string CssSubStyle
        {
            get { return _substyle; }
            set { _substyle = value; }
        }

        public string CssClass
        {
            get { return _css_class; }
            set { _css_class = value; }
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool Current
        {
            get { return current; }
            set { current = value; }
        }

        public string Target
        {
            get { return target; }
            set { target = value; }
        }
    }

    public class ImageDimensions
    {
        private const char SPLITTER = 'x';
        private int _Width;
        public int Width
        {
            get { return _Width; }
            set { _Width = value; }
        }
        private int _Height;
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }
        public string Text
        {
            // The text is the width, the letter x, then the height, for example 640x480, which is
            // the form parseText reads back.
            get { return _Width + SPLITTER.ToString() + _Height; }
        }

        public ImageDimensions()
        {
        }
        /// <summary>
        /// Width and Height start at zero, so unparsable text leaves them there.
        /// </summary>
        public ImageDimensions(string text)
        {
            parseText(text);
        }
        public ImageDimensions(int width_, int height_)
        {
            Width = width_;
            Height = height_;
        }

        public ImageDimensions(string x, string y)
        {
            Width = Prepare.ForDb_int(x);
            Height = Prepare.ForDb_int(y);
        }

        public ImageDimensions(TextBox x, TextBox y)
        {
            Width = Prepare.ForDb_int(x);
            Height = Prepare.ForDb_int(y);
        }

        /// <summary>
        /// Defaults are set first, so parseText only overwrites what it manages to read. For
        /// example, ("640", 100, 80) sets Width to 640; reading the missing second part then
        /// throws, which leaves Height at 80.
        /// </summary>
        public ImageDimensions(string text, int defaultWidth, int defaultHeight)
        {
            Width = defaultWidth;
            Height = defaultHeight;
            parseText(text);
        }
        private void parseText(string text)
        {
            // The split is case-sensitive and extra parts are ignored. So 640x480x3 gives 640 by
            // 480, while 640X480 fails on the first parse and changes nothing. Null text and any
            // parse error are swallowed.
            try
            {
                Width = int.Parse(text.Split(SPLITTER)[0]);
                Height = int.Parse(text.Split(SPLITTER)[1]);
            }
            catch { }
        }
    }

}
