/*
 * Collects the web CMS's shared helpers in one namespace: file and URL utilities, a placeholder
 * that renders stored HTML or loads module controls, readers for named web.config sections, string
 * and dropdown helpers, lazily loaded site configuration, in-place JPEG resizing through
 * FreeImage, a role lookup per module, and cached title translations. Configuration fills its
 * static fields from the "CMS/DAL", "CMS/Postavke" and "CMS/Moduli" sections through WebConfig
 * when an empty value is read. TitlesWeb parses an XML titles file into a NameValueCollection kept
 * in the ASP.NET cache and tied to that file, so later lookups skip the parse. Members that map
 * paths or read the request use HttpContext.Current and so need a live request.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Collections.Specialized;
using CMS.Core.DAL;
using System.IO.Compression;
using System.Threading;
using System.Drawing.Imaging;
using System.Drawing.Design;

using System.Xml.Schema;

namespace CMS.Util {
	/// <summary>
	/// File and path helper methods.
	/// </summary>
	public class FileHelper {

		public FileHelper() {
		}

		/// <summary>
		/// Sizes under 1024 print as whole bytes. Larger ones are divided by 1024 or 1024*1024 and
		/// formatted with "#.##", which drops trailing zeros: 1536 gives "1.5 Kb", 2048 gives "2
		/// Kb" and 3145728 gives "3 Mb". AppendSize only decides whether the unit text is added, so
		/// without it the bare number does not tell bytes from Kb or Mb.
		/// </summary>
		public static string PrettySize(int size, bool AppendSize) {
			if (size < 1024)
				if (AppendSize)
					return size.ToString() + " bytes";
				else
					return size.ToString();

			if (size < (1024 * 1024))
				if (AppendSize) {
					double result = (double)size / 1024;
					return result.ToString("#.##") + " Kb";
				} else {
					double result = (double)size / 1024;
					return result.ToString("#.##");
				}
			else
				if (AppendSize) {
					double result = (double)size / (1024 * 1024);
					return result.ToString("#.##") + " Mb";
				} else {
					double result = (double)size / (1024 * 1024);
					return result.ToString("#.##");
				}

		}

		/// <summary>
		/// Maps a virtual path to a physical one and creates the directory if it is absent, so
		/// callers can write into it right away; PhysicalFile below maps without touching the disk.
		/// </summary>
		public static string PhysicalDirectory(string vPath) {

			string path = HttpContext.Current.Server.MapPath(vPath);

			if (!Directory.Exists(path)) {

				Directory.CreateDirectory(path);
			}

			return path;
		}

		public static string PhysicalFile(string vPath) {

			string path = HttpContext.Current.Server.MapPath(vPath);

			return path;
		}

		/// <summary>
		/// Creation errors are logged, not thrown, and the name is returned either way, so the
		/// folder can still be absent afterwards.
		/// </summary>
		public static string EnsureFolder(string folderName) {
			if ( !System.IO.Directory.Exists(folderName) ) {
				try {
					System.IO.Directory.CreateDirectory(folderName);
				} catch (System.Exception ex) { Logger.PublishException(ex); }
			}
			return folderName;
		}

		/// <summary>
		/// Tries File.Delete up to five times, sleeping 200, 400, 600, 800 and then 1000 ms after
		/// each failure, about 3 seconds in all, to outlast a file briefly held open elsewhere.
		/// Returns false only if every attempt threw; the exceptions are dropped without logging.
		/// </summary>
		public static bool Delete(string pPath) {
			int total = 0;
			bool success = false;
			while (total < 5 & !success) {
				try {
					System.IO.File.Delete(pPath);
					success = true;
				} catch (Exception ex) {
					total++;
					System.Threading.Thread.Sleep(total * 200);
				}
			}
			return success;
		}

		/// <summary>
		/// The extension is compared without its dot and case-insensitively, so "photo.JPG" matches
		/// "jpg"; an empty extension list would accept every file. IsAllowedType accepts a file if
		/// either list matches.
		/// </summary>
		public static bool IsImageType(FileInfo fi) {
			return imageExtensions.Length == 0 || ArrayContains(imageExtensions, fi.Extension.TrimStart('.'), CaseInsensitiveComparer.DefaultInvariant);
		}

		public static bool IsFileType(FileInfo fi) {
			return fileExtensions.Length == 0 || ArrayContains(fileExtensions, fi.Extension.TrimStart('.'), CaseInsensitiveComparer.DefaultInvariant);
		}

		public static bool IsAllowedType(FileInfo fi) {
			return IsImageType(fi) || IsFileType(fi);
		}

		/// <summary>
		/// Linear scan that stops at the first item the comparer reports as equal (Compare returns
		/// 0); an empty array gives false.
		/// </summary>
		public static bool ArrayContains(Array array, object value, System.Collections.IComparer comparer) {
			foreach(object item in array) {
				if (comparer.Compare(item, value) == 0) return true;
			}
			return false;
		}

		/// <summary>
		/// Treats the specified original URL as a virtual root path (i.e. starts with ~), converts it to be relative
		/// to the current application and returns it.  Ex: If '~/Default.aspx' is passed this may become '/MyWeb/Default.aspx'
		/// in return, depending on ASP.NET configuration.  Careful not to pass '/Default.aspx' to this method, as it will not
		/// make the transformation (correct, read only).
		/// </summary>
		/// <param name="originalUrl">Virtual path URL to convert to application path</param>
		/// <returns></returns>
		public static string ResolveUrl(string originalUrl) {
			// Always return the original if it does not need to be corrected.
			if (String.IsNullOrEmpty(originalUrl))
				return originalUrl;
			// Only "~" paths are rewritten; full URLs and ordinary relative or rooted paths pass
			// through untouched.
			if (originalUrl.IndexOf("://") != -1)
				return originalUrl;
			if (!originalUrl.StartsWith("~"))
				return originalUrl;
			// The query string is cut off so only the path goes through
			// VirtualPathUtility.ToAbsolute, then appended back unchanged: "~/a.aspx?x=1" under
			// application "/MyWeb" becomes "/MyWeb/a.aspx?x=1".
			int queryStringStartIndex = originalUrl.IndexOf('?');
			if (queryStringStartIndex != -1) {
				string queryString = originalUrl.Substring(queryStringStartIndex);
				string baseUrl = originalUrl.Substring(0, queryStringStartIndex);
				return System.Web.VirtualPathUtility.ToAbsolute(baseUrl) + queryString;
			} else
				return System.Web.VirtualPathUtility.ToAbsolute(originalUrl);
		}

		/// <summary>
		/// Convert the specified server.
		/// </summary>
		/// <param name="serverUrl">Virtual path URL to convert to application path</param>
		/// <param name="forceHttps">Force https if the page originally loaded with http</param>
		/// <returns></returns>
		public static string ResolveServerUrl(string serverUrl, bool forceHttps) {
			// Always return the original if it does not need to be corrected.
			if (String.IsNullOrEmpty(serverUrl))
				return serverUrl;
			if (serverUrl.IndexOf("://") > -1)
				return serverUrl;

			// Resolve Relative Path.
			string newUrl = ResolveUrl(serverUrl);

			// Construct complete path and forceHttps if requested
			Uri originalUri = new System.Uri(HttpContext.Current.Request.Url, newUrl);
			if (forceHttps == false)
				return originalUri.ToString();
			else
				return ForceUriToHttps(originalUri).ToString();
		}

		/// <summary>
		/// Convert the specified server.
		/// </summary>
		/// <param name="serverUrl">Virtual path URL to convert to application path</param>
		/// <returns></returns>
		public static string ResolveServerUrl(string serverUrl) {
			return ResolveServerUrl(serverUrl, false);
		}

		// Switch the URI to HTTPS on port 443.
		private static Uri ForceUriToHttps(Uri uri) {
			UriBuilder builder = new UriBuilder(uri);
			builder.Scheme = Uri.UriSchemeHttps;
			builder.Port = 443;

			return builder.Uri;
		}

		/// <summary>
		/// Lists read by IsImageType and IsFileType; entries carry no dot and are matched
		/// case-insensitively.
		/// </summary>
		private static string[] imageExtensions = new string[] { "jpg","jpeg","png","gif" };
		private static string[] fileExtensions = new string[] { "pdf", "zip", "7z", "doc", "rar" };

		/// <summary>
		/// Sums file lengths in the folder and, recursively, in every subfolder; an empty tree
		/// gives 0. DirectoryInfo.GetFiles throws if the folder does not exist.
		/// </summary>
		public static long FolderSize(string physicalPath)
		{
			DirectoryInfo di = new DirectoryInfo(physicalPath);

			long size = 0;

			foreach (FileInfo item in di.GetFiles())
				size += item.Length;

			foreach (DirectoryInfo subdir in di.GetDirectories())
				size += FolderSize(subdir.FullName);

			return size;
		}

	}

	// CMS CONTAINER
	public class CMSContainer : PlaceHolder {
		#region new fields
		/// <summary>
		/// Ids of the content item, structure node and region this container shows; they are only
		/// written into the preview wrapper's rel attribute, with contentId 0 marking an empty
		/// slot.
		/// </summary>
		private int contentId = 0;
		private int structureNodeId = 0;
		private int regionId = 0;
		#endregion

		#region new properties
		public int ContentId {
			get { return contentId; }
			set { contentId = value; }
		}

		public int StructureNodeId {
			get { return structureNodeId; }
			set { structureNodeId = value; }
		}

		public int RegionId {
			get { return regionId; }
			set { regionId = value; }
		}

		/// <summary>
		/// True once a non-empty value has been assigned to Content; module controls added through
		/// addCMSModule do not count.
		/// </summary>
		public bool HasContent {
			get {
				return Content.Length > 0;
			}
		}
		#endregion


		private string _content = "";

		/// <summary>
		/// PreRender is hooked here so the preview wrapper is added after all content and modules
		/// are in place.
		/// </summary>
		public CMSContainer() {
			this.PreRender += new EventHandler(CMSContainer_PreRender);
		}

		public string Content {
			get {
				return _content;
			}
			// An empty string is ignored, leaving earlier content and controls as they were. Any
			// other value clears every child control, including modules loaded before, and
			// replaces them with a single Literal, so Content has to be set before addCMSModule if
			// both are to show.
			set {
				// Store the content in the member variable
				if ( value != ""  ) {
					Literal content = new Literal();
					content.Text = value;
					this.Controls.Clear(); 
					this.Controls.Add(content);

					_content =  value;
				}
			}
		}

		public string ImageSrc {
			get {

				// Captures the first src="..." value in the content, ending at a character that is
				// neither a slash nor a quote, so a trailing slash is left out: src="/img/a.jpg"
				// gives "/img/a.jpg", src="/img/" gives "/img". Returns "" when nothing matches.
				string res = "src=\"([^\"]*[^/\"])";
				Regex rx = new Regex(res);
			
				Match m = rx.Match(_content);
				if ( m.Success ) {
					res = m.Groups[1].ToString();
				} else {
					res = "";
				}

				return res;
			}
		}

		/// <summary>
		/// Parses parameters such as "size=10;Title=x" into a collection with lowercased keys, here
		/// "size" and "title". Each item must contain '='; text after a second '=' is dropped.
		/// Parsing runs before the try, so a malformed item throws to the caller instead of
		/// producing the error box.
		/// </summary>
		public void addCMSModule(string module_path, string parameters) {

			CMSModule cmsModule;
			NameValueCollection ret = new NameValueCollection();

			// EVALUATE PARAMETERS
			if ( parameters != "" ) {
				foreach(string item in parameters.Split(';')) {
					string[] parts = item.Split('=');
					ret.Add(parts[0].ToLower(),parts[1]);
				}
			}
			
			try {
			
				// The control is added to the tree before parameters are set. Output-cached user
				// controls come back wrapped in a PartialCachingControl, so the module is taken
				// from CachedControl; a control that is neither gets no parameters.
				Control _c = Page.LoadControl(module_path);			
				Controls.Add(_c);
	
				cmsModule = _c as CMSModule;
				if ( cmsModule == null ) {
					PartialCachingControl pcc = _c as PartialCachingControl;
					if ( pcc != null )
						cmsModule = pcc.CachedControl as CMSModule;
				}

				// SET PARAMETERS ON MODULE.
				if ( cmsModule != null )
					cmsModule.ModuleParameters = ret;

			} catch (Exception ex) {
				// A load failure renders a red box with the path, the parameters and the exception
				// type in place of the module; the full exception goes to the exceptions log.
				Logger.PublishException(ex);
				// The path and parameters are HTML-encoded before going into the markup; only the
				// exception type name is shown, not its message.
				Literal lits = new Literal();
				lits.Text = String.Format(@"<div style=""overflow:hidden;font-family:Arial;font-size:10px;color:red;border:1px solid red;padding:5px; margin:0;""><b>ERROR IN MODULE</b>:<br/>Value: {0}<br/>Params: {1}<br/>Exception: {2}</div>",
					HttpUtility.HtmlEncode(module_path),
					HttpUtility.HtmlEncode(parameters),
					ex.GetType().FullName
				);
				Controls.Add(lits);
			}

		}

		 private void CMSContainer_PreRender(object sender, EventArgs e) {

			// In admin preview mode the children are wrapped in a div: an opening Literal inserted
			// at index 0 and a closing one appended last. Its rel carries the ids, so regionId 3,
			// structureNodeId 7, contentId 0 and ID "main" give
			// "r=3&s=7&c=0&empty=1&t=main&n=main"; the values are not encoded.
			if ( CMSHelper.IsAdminInPreviewMode() ) {

				string wrapper_prefix = "cms-wrapper-prefix"+this.UniqueID;

				// add wrapper prefix
				Literal temp = new Literal();
				temp.Text = @"<div class=""cms-wrapper"" id=""" + wrapper_prefix + @""" rel=""" + String.Format("r={0}&s={1}&c={2}&empty={3}&t={4}&n={5}", 
					regionId, structureNodeId, contentId, (( contentId == 0 ) ? "1":"0"), this.ID, this.ID) + @""">";
				this.Controls.AddAt(0, temp);

				// add  wrapper sufix
				Literal temp2 = new Literal();
				// The &nbsp; gives the wrapper some content even when the container renders
				// nothing.
				temp2.Text = @"&nbsp;</div>";
				this.Controls.Add(temp2);
				
			}
		 }

	}


	#region ====UTIL========

	public class WebConfig {

		private NameValueCollection nvc;

		/// <summary>
		/// The section must be registered with a handler that yields a NameValueCollection; an
		/// absent section throws ConfigurationErrorsException, and a section of another type fails
		/// the cast.
		/// </summary>
		public WebConfig(string which) {

			nvc = (NameValueCollection)ConfigurationManager.GetSection(which);

			if ( nvc == null )
				throw new ConfigurationErrorsException(which + " sekcija u web.config ne postoji.");
		}

		/// <summary>
		/// The indexer and Value both return null for an absent key.
		/// </summary>
		public string this[string key] {
			get {
				return nvc[key];
			}
		}

		public string Value(string key) {
			return nvc[key];
		}
	}
	#endregion

	public class StringHelper {

		/// <summary>
		/// Splits text and passes each piece to Prepare.ForDb_int, so "1,2,3" with ',' gives three
		/// ints; the array has one entry per piece, empty pieces included.
		/// </summary>
		public static int[] ParseSplitted(string text, char separator) {
            string[] temp = text.Split(separator);
            int[] temp_ret = new int[temp.Length];
            for (int tc = 0; tc < temp.Length; tc++) {
                temp_ret[tc] = Prepare.ForDb_int(temp[tc]);
            }
            return temp_ret;
		}

		/// <summary>
		/// Returns a fresh copy of the Split result, piece for piece, empty pieces included.
		/// </summary>
		public static string[] Splitted(string text, char separator) {
            string[] temp = text.Split( separator );
            string[] temp_ret = new string[temp.Length];
            for ( int tc=0;tc<temp.Length; tc++ ) {
                temp_ret[tc] = temp[tc];
            }
            return temp_ret;
		}

		/// <summary>
		/// Wraps str only when it is non-empty: ("(", "x", ")") gives "(x)", ("(", "", ")") gives
		/// "".
		/// </summary>
		public static string PrefixSuffix(string prefix, string str, string suffix) {
			if ( str != "" )
				return prefix + str + suffix;
			return str;
		}

		/// <summary>
		/// Uses a cut point of 250 characters.
		/// </summary>
		public static string Sazetak(string text) {
			return Sazetak(text, 250);
		}
		
		/// <summary>
		/// Text no longer than numberOfCharacters is returned whole. Longer text is cut at the
		/// first space at or after that index, so no word is split: for 250 and the next space at
		/// 254, the first 254 characters plus "..." come back. With no space after the cut point
		/// the text is returned uncut.
		/// </summary>
		public static string Sazetak(string fullText, int numberOfCharacters) {

			string shortText;

			if ( fullText.Length > numberOfCharacters ) {
				int pos = fullText.IndexOf(" ", numberOfCharacters);
				if ( pos > -1 ) {
					shortText = fullText.Substring(0, pos)+"...";
				} else {
					shortText = fullText;
				}
			} else {
				shortText = fullText;
			}
			return shortText;
		}

		/// <summary>
		/// Every item but the last is trimmed and skipped when blank; the last is always appended
		/// untrimmed. ["a ", " ", "b"] with ";" gives "a;b", while ["a", ""] gives "a;". A single
		/// item is returned as is, untrimmed. Items must be strings or the cast throws.
		/// </summary>
		public static string myJoin(System.Collections.ArrayList al, string s) {
			
			string newList = "";

			if( al.Count == 0 ) {
				return "";
			} else if ( al.Count == 1 ) {
				return (string)al[0];
			}else {
				for ( int i=0; i<al.Count-1; i++ ) {
					if ( ((string)al[i]).Trim() != "" ) { // prepravljeno da se ne dodaje ; na praznom stringu
						newList += ((string)al[i]).Trim()+s;
					}
				}
				newList += al[al.Count-1];
			}
			return newList;
		}

		/// <summary>
		/// Same rules as the ArrayList overload, applied to a string array.
		/// </summary>
		public static string myJoin(string[] al, string s) {
			
			string newList = "";

			if( al.Length == 0 ) {
				return "";
			} else if ( al.Length == 1 ) {
				return al[0];
			}else {
				for ( int i=0; i<al.Length-1; i++ ) {
					if ( al[i].Trim() != "" ) { // prepravljeno da se ne dodaje ; na praznom stringu
						newList += al[i].Trim()+s;
					}
				}
				newList += al[al.Length-1];
			}
			return newList;
		}

	}

	public class SearchHelper {

		public static void RebuildPagesIndex() {

			StructureCollection sc = CMS.Util.StructureHelper.getAll4CurrentWebsite(true, true, true);

			foreach ( Structure s in sc ) { }

		}
	}

	public class FormHelper {

		#region Select in dropdownlist

		/// <summary>
		/// Selects dropdownlist by its value.
		/// </summary>
		/// <param name="list">DropDownList.</param>
		/// <param name="value">Value to find.</param>
		/// <returns>True if found the value, otherwise false.</returns>
		public static bool SelectDropDownListByValue(DropDownList list, string value) {
			return SelectDropDownListByValue(list, value, CompareCaseKind.CaseSensitive);
		}

		/// <summary>
		/// Selects dropdownlist by its value.
		/// </summary>
		/// <param name="list">DropDownList.</param>
		/// <param name="value">Value to find.</param>
		/// <param name="compareCase"><see cref="CompareCaseKind"/></param>
		/// <returns>True if found the value, otherwise false.</returns>
		public static bool SelectDropDownListByValue(DropDownList list, string value, CompareCaseKind compareCase) {
			bool valueFound = false;

			if (list != null && value != null) {
				if (compareCase == CompareCaseKind.CaseInsensitive)
					value = value.ToLower();
				foreach (ListItem item in list.Items) {
					string itemValue;
					if (compareCase == CompareCaseKind.CaseInsensitive)
						itemValue = item.Value.ToLower();
					else
						itemValue = item.Value;
					if (itemValue == value && !valueFound) {
						item.Selected = true;
						valueFound = true;
					} else
						item.Selected = false;
                }
            }
			return valueFound;
		}
		#endregion

		#region Autofocus
		/// <summary>
		/// Helper function which creates client script js snippet for setting xContrl to Focus.
		/// </summary>
		/// <param name="control">Control to focus to.</param>
		public static void SetFocus(Control control) {
			StringBuilder sb = new StringBuilder();
			sb.Append("\r\n<script language='JavaScript'>\r\n");
			sb.Append("<!--\r\n");
			sb.Append("function SetFocus()\r\n");
			sb.Append("{\r\n");
			sb.Append("\tdocument.");
			// The control must sit inside a server form, since this loop climbs Parent until it
			// reaches an HtmlForm. The script finds the element by the form's ClientID and the
			// control's UniqueID, its name attribute, and assigns window.onload, replacing any
			// handler set that way before. Registering under the fixed key "SetFocus" means only
			// the first call on a page takes effect.
			Control parent = control.Parent;
			while (!(parent is System.Web.UI.HtmlControls.HtmlForm))
				parent = parent.Parent;
			sb.Append(parent.ClientID);
			sb.Append("['");
			sb.Append(control.UniqueID);
			sb.Append("'].focus();\r\n");
			sb.Append("}\r\n");
			sb.Append("window.onload = SetFocus;\r\n");
			sb.Append("// -->\r\n");
			sb.Append("</script>");
			control.Page.RegisterClientScriptBlock("SetFocus", sb.ToString());
		}
		#endregion

		/// <summary>
		/// CaseSensitive is 0, so it is the enum's default value.
		/// </summary>
		public enum CompareCaseKind {
			CaseSensitive = 0,
			CaseInsensitive,
		}
	}

	/// <summary>
	/// Static, process-wide settings read from web.config on demand; each property getter calls
	/// Init while its backing field is still empty.
	/// </summary>
	public class Configuration {

		private static string __KEY = "CMS_Access_APP_KEY";
		public static string _EXCEPTION_LOG = "~/exceptions.log";
		public static string _WebTitlesFile = "";
		private static string _TitlesXMLDocument = "";

		public static bool MSSqlType = false;
		public static bool AccessType = false;
		
		/// <summary>
		/// _EXCEPTION_LOG starts as "~/exceptions.log", so this getter only triggers Init if the
		/// field has been set to "".
		/// </summary>
		public static string EXCEPTION_LOG {
			get {
				if (_EXCEPTION_LOG != "") return _EXCEPTION_LOG;
				else {
					Init();
					return _EXCEPTION_LOG;
				}
			}
		}

		public static string WebTitlesFile {
			get {
				if (_WebTitlesFile != "")
					return _WebTitlesFile;
				else {
					Init();
					return _WebTitlesFile;
				}
			}
		}

		public static string TitlesXMLDocument {
			get {
				if (_TitlesXMLDocument != "")
					return _TitlesXMLDocument;
				else {
					Init();
					return _TitlesXMLDocument;
				}
			}
		}

		/// <summary>
		/// Settings, very static class, cross session, cross users, cross everything.
		/// </summary>
		public static WebsiteSettings Settings = new WebsiteSettings();

		// upit za proizvode


		private static string _ConnProduct = "";
		public static string ConnProduct {
			get {
				if (_ConnProduct != "")
					return _ConnProduct;
				else {
					Init();
					return _ConnProduct;
				}
			}
		}

		// upit za dogadjaj


		private static string _ConnEvents = "";
		public static string ConnEvents {
			get {
				if (_ConnEvents != "")
					return _ConnEvents;
				else {
					Init();
					return _ConnEvents;
				}
			}
		}

		// upit za news


		private static string _ConnNews = "";
		public static string ConnNews {
			get {
				if (_ConnNews != "")
					return _ConnNews;
				else {
					Init();
					return _ConnNews;
				}
			}
		}

		#region Gallery module params

		private static string _ConnGallery = "";
		public static string ConnGallery {
			get {
				if (_ConnGallery != "")
					return _ConnGallery;
				else {
					Init();
					return _ConnGallery;
				}
			}
		}

		private static string _GalleryModuleBasePath = "";
		public static string GalleryModuleBasePath {
			get {
				if (_GalleryModuleBasePath != "")
					return _GalleryModuleBasePath;
				else {
					Init();
					return _GalleryModuleBasePath;
				}
			}
		}
		#endregion


		#region INIT

		/// <summary>
		/// Reads clientType from "CMS/DAL" and sets MSSqlType or AccessType; any other value leaves
		/// both flags as they were. The title file paths come from "CMS/Postavke" in every case,
		/// but the module settings from "CMS/Moduli" are read only for the Access client, so under
		/// SqlClient those fields stay empty and each read of them runs Init again.
		/// </summary>
		private static void Init() {

			// client type
			WebConfig wcDAL = new WebConfig("CMS/DAL");
			string clientType = wcDAL["clientType"].ToLower();
			if ( clientType == "sqlclient" ) {
				MSSqlType = true;
				AccessType = false;
			} else if ( clientType == "accessclient" ) {
				MSSqlType = false;
				AccessType = true;
			}

			WebConfig wcCMS = new WebConfig("CMS/Postavke");

			string connDbFormat = wcCMS["CMS:connStr"];

			_TitlesXMLDocument = wcCMS["CMS:TitlesXMLFile"];
			_WebTitlesFile =  wcCMS["CMS:WebTitlesFile"];

			// modules
			if ( AccessType ) {
				WebConfig wcMods = new WebConfig("CMS/Moduli");
				_ConnNews = wcMods["CMS:NewsDbFile"];
				_ConnGallery = wcMods["CMS:GalleryDbFile"];
				_GalleryModuleBasePath = wcMods["CMS:GalleryBasePath"];
				_ConnEvents = wcMods["CMS:EventsDbFile"];
				_ConnProduct = wcMods["CMS:ProductsDbFile"];

				// When CMS:connStr holds a {0}, each module's database file is mapped to a
				// physical path and inserted into it, giving one connection string per module;
				// without {0} the fields keep the raw file values.
				if ( connDbFormat.IndexOf("{0}") > -1 ) {
					_ConnNews = String.Format(connDbFormat, HttpContext.Current.Server.MapPath(_ConnNews));
					_ConnGallery = String.Format(connDbFormat, HttpContext.Current.Server.MapPath(_ConnGallery));
					_ConnEvents = String.Format(connDbFormat, HttpContext.Current.Server.MapPath(_ConnEvents));
					_ConnProduct = String.Format(connDbFormat, HttpContext.Current.Server.MapPath(_ConnProduct));
				}
			}

		}

		#endregion

		/// <summary>
		/// Swaps a leading "~" for the application path and collapses "//": under "/" the path
		/// "~/a.aspx" becomes "//a.aspx" and then "/a.aspx"; under "/MyWeb" it becomes
		/// "/MyWeb/a.aspx". The second overload takes the context explicitly.
		/// </summary>
		public static string resolveUrl(string Url) {
			if (Url.StartsWith("~")) {
				return (HttpContext.Current.Request.ApplicationPath + Url.Substring(1)).Replace("//", "/");
			} else
				return Url;
		}

		public static string resolveUrl(string Url, HttpContext curr) {
			if (Url.StartsWith("~")) {
				return (curr.Request.ApplicationPath + Url.Substring(1)).Replace("//", "/");
			} else
				return Url;
		}

		/// <summary>
		/// Loads the settings if needed, then rewrites a leading "~" of the titles file path to
		/// appPath in place; after the first call the stored value has no "~" and later calls leave
		/// it alone.
		/// </summary>
		public static void runtimeResolve(string appPath) {
			if (_TitlesXMLDocument == "")
				Init();

			if (_TitlesXMLDocument.StartsWith("~"))
				_TitlesXMLDocument = (appPath + _TitlesXMLDocument.Substring(1)).Replace("//", "/");
		}

		/// <summary>
		/// Resolves full URL to server depending on the value of current Request
		/// </summary>
		/// <param name="tildaPath">Path that uses tilda (~) character. Example: ~/images </param>
		/// <returns>String representing absolute url to path.</returns>
		public static string resolveUrlAdvanced(string tildaPath) {

			HttpRequest currentRequest = HttpContext.Current.Request;
			Uri url = currentRequest.Url;
			string port = url.IsDefaultPort ? string.Empty : string.Format(":{0}", currentRequest.Url.Port);
			
			return string.Format("{0}://{1}{2}{3}/", url.Scheme, url.Host, port, currentRequest.ApplicationPath.TrimEnd('/')) + tildaPath.TrimStart('~', '/');
		}

	}


	/// <summary>
	/// Each method loads the file as JPEG, writes its result back over the same file and unloads
	/// every bitmap it created, including on the early return.
	/// </summary>
	public class FreeImageHelper {
		public FreeImageHelper() {
			
		}

		/// <summary>
		/// Crops from the top-left corner to the target aspect ratio, then rescales to exactly
		/// Width by Height: 800x600 to 200x200 copies the left 600x600 block, and 600x800 to
		/// 200x100 copies the top 600x300. Returns false without saving when the size already
		/// matches.
		/// </summary>
		public static bool ResizeClipped(string Filename, int Width, int Height, bool center) {
			
			uint oBitmap = 0;
			oBitmap = FreeImageAPI.FreeImage.Load(FreeImageAPI.FIF.FIF_JPEG, Filename, 0);

			uint width = FreeImageAPI.FreeImage.GetWidth(oBitmap);
			uint height = FreeImageAPI.FreeImage.GetHeight(oBitmap);

			if (Width == width && Height == height) {
				FreeImageAPI.FreeImage.Unload(oBitmap);
				return false;
			}

			// cut
			int correctSrcWidth, correctSrcHeight;

			double aspectRatioSrc = (double)width / (double)height;
			double aspectRatioTarget = (double)Width / (double)Height;

			if (aspectRatioTarget < aspectRatioSrc) {
				// cut horizontaly
				correctSrcHeight = (int)height;
				correctSrcWidth = (int)((correctSrcHeight * aspectRatioTarget));
			} else {
				// cut vertically
				correctSrcWidth = (int)width;
				correctSrcHeight = (int)(width/aspectRatioTarget);
			}

			uint cutBitmap = FreeImageAPI.FreeImage.Copy(oBitmap, 0, 0, correctSrcWidth, correctSrcHeight);

			// resize
			uint nBitmap = FreeImageAPI.FreeImage.Rescale(cutBitmap, Width, Height, FreeImageAPI.FI_FILTER.FILTER_CATMULLROM);

			// save and unload
			FreeImageAPI.FreeImage.Save(FreeImageAPI.FIF.FIF_JPEG, nBitmap, Filename, 75);

			FreeImageAPI.FreeImage.Unload(oBitmap);
			FreeImageAPI.FreeImage.Unload(cutBitmap);
			FreeImageAPI.FreeImage.Unload(nBitmap);

			return true;
		}

		/// <summary>
		/// Enlarges small images too, since ignoreIfSmaller is false here.
		/// </summary>
		public static bool Resize(string Filename, int MaxWidth, int MaxHeight, bool fixHeight, bool fixWidth) {
			return Resize(Filename, MaxWidth, MaxHeight, fixHeight, fixWidth, false);
        }

		/// <summary>
		/// fixHeight wins over fixWidth; with neither, landscape images take MaxWidth and portrait
		/// or square ones MaxHeight, the other side following the aspect ratio, so it can exceed
		/// its maximum: 1000x900 in a 400x300 box becomes 400x360. Returns false unsaved when the
		/// image already measures exactly MaxWidth by MaxHeight, or, with ignoreIfSmaller, when
		/// both sides are strictly smaller; otherwise smaller images are enlarged.
		/// </summary>
		public static bool Resize(string Filename, int MaxWidth, int MaxHeight, bool fixHeight, bool fixWidth, bool ignoreIfSmaller) {

			uint oBitmap = 0;
			oBitmap = FreeImageAPI.FreeImage.Load(FreeImageAPI.FIF.FIF_JPEG, Filename, 0);

			uint width = FreeImageAPI.FreeImage.GetWidth(oBitmap);
			uint height = FreeImageAPI.FreeImage.GetHeight(oBitmap);

			int NewWidth, NewHeight;

			double aspectRatio = (double)width/ (double)height;

			if (width == MaxWidth && height == MaxHeight) {
				FreeImageAPI.FreeImage.Unload(oBitmap);
				return false;
			}

			if (ignoreIfSmaller && (width < MaxWidth && height < MaxHeight)) {
				FreeImageAPI.FreeImage.Unload(oBitmap);
				return false;
			}

			if (fixHeight) {
				NewHeight = MaxHeight;
				NewWidth = (int)(NewHeight * aspectRatio);
			} else if (fixWidth) {
				NewWidth = MaxWidth;
				NewHeight = (int)(NewWidth / aspectRatio);
			} else
				if (width > height) {
					NewWidth = MaxWidth;
					NewHeight = (int)(NewWidth / aspectRatio);
				} else {
					NewHeight = MaxHeight;
					NewWidth = (int)(NewHeight * aspectRatio);
				}

			uint nBitmap = FreeImageAPI.FreeImage.Rescale(oBitmap, NewWidth, NewHeight, FreeImageAPI.FI_FILTER.FILTER_BICUBIC);

			FreeImageAPI.FreeImage.Save(FreeImageAPI.FIF.FIF_JPEG, nBitmap, Filename, 75);

			FreeImageAPI.FreeImage.Unload(oBitmap);
			FreeImageAPI.FreeImage.Unload(nBitmap);

			return true;
        }

		/// <summary>
		/// Fits the image inside Width by Height without cropping and pads the rest: 800x400 into
		/// 300x300 scales to 300x150 and is pasted at (0,75) when centered, otherwise at (0,150).
		/// </summary>
		public static bool ResizeWhite(string Filename, int Width, int Height, bool center) {
			
			uint oBitmap = 0;
			uint nBitmap = 0;
			oBitmap = FreeImageAPI.FreeImage.Load(FreeImageAPI.FIF.FIF_JPEG, Filename, 0);

			uint width = FreeImageAPI.FreeImage.GetWidth(oBitmap);
			uint height = FreeImageAPI.FreeImage.GetHeight(oBitmap);

			if (Width == width && Height == height) {
				FreeImageAPI.FreeImage.Unload(oBitmap);
				return false;
			}

			int NewWidth, NewHeight;

			double aspectRatio_min = (double)width / (double)height;
			double aspectRatio_max = (double)Width / (double)Height;

			if (aspectRatio_max < aspectRatio_min) {
				// fix width
				NewWidth = Width;
				NewHeight = (int)(NewWidth / aspectRatio_min);
			} else {
				// fix height
				NewHeight = Height;
				NewWidth = (int)(NewHeight * aspectRatio_min);
			}

			// A new 24-bit canvas of the full target size is allocated and inverted, turning its
			// initial black into white, before the scaled image is pasted onto it.
			nBitmap = FreeImageAPI.FreeImage.Allocate(Width, Height, 24, 0, 0, 0);
			FreeImageAPI.FreeImage.Invert(nBitmap);

			// resize
			uint targetBitmap = FreeImageAPI.FreeImage.Rescale(oBitmap, NewWidth, NewHeight, FreeImageAPI.FI_FILTER.FILTER_CATMULLROM);

			if (center)
			  FreeImageAPI.FreeImage.Paste(nBitmap, targetBitmap, (Width - NewWidth) / 2, (Height - NewHeight) / 2, 1000);
			else
			  FreeImageAPI.FreeImage.Paste(nBitmap, targetBitmap, 0, (Height - NewHeight), 1000);

			if (NewWidth == 402)
				FreeImageAPI.FreeImage.Save(FreeImageAPI.FIF.FIF_JPEG, nBitmap, Filename, 85);
			else
				FreeImageAPI.FreeImage.Save(FreeImageAPI.FIF.FIF_JPEG, nBitmap, Filename, 75);


			FreeImageAPI.FreeImage.Unload(oBitmap);
			FreeImageAPI.FreeImage.Unload(nBitmap);
			FreeImageAPI.FreeImage.Unload(targetBitmap);

			return true;
		}        
		
	}

	public class ModuleRoleHelper {
		/// <summary>
		/// Collects the RoleIds linked to the module into a comma list and fetches those roles with
		/// an " Id IN (...) " filter, passing "Id" as the second argument: role ids 2 and 5 give "
		/// Id IN (2,5) ". With no linked roles the search is skipped and an empty collection comes
		/// back.
		/// </summary>
		public static RolesCollection getByModuleId(int ModuleId) {
			
			RolesCollection rc = new RolesCollection();
			ModuleRoleCollection mrc = CMS.DAL.Factories.ModuleRoleRepository.Current.GetByModuleId(ModuleId);
			
			string RolesList = "";
			for ( int i=0; i<mrc.Count; i++ ) 
				RolesList += mrc[i].RoleId + ",";
			
			RolesList = RolesList.TrimEnd(',');
			if ( RolesList != "" )
				rc = CMS.DAL.Factories.RolesRepository.Current.Search( String.Format(" Id IN ({0}) ", RolesList), "Id");

			return rc;
		}
	}


	/// <summary>
	/// Reads translated titles from an XML file and caches them.
	/// </summary>
	public class TitlesWeb {

		/// <summary>
		/// Reads from the shared titles file, not a per-user one.
		/// </summary>
		public static string getTitle(string key) {
			return getTitle(key, false);
		}

		/// <summary>
		/// The per-user cache key is worked out once per session, and again when its titles have left
		/// the cache. Later calls read it back from the session entry named "WEB_CACHE_KEY".
		/// </summary>
		public static string getTitle(string key, bool byCurrentUser) {

			string CACHE_KEY = "Web:Titles";
			string titleFile = CMS.Util.Configuration.Settings.WebTitlesFile;

		    // override filename
			if (byCurrentUser) {

				// check cache session!
				if (HttpContext.Current.Session["WEB_CACHE_KEY"] == null || HttpContext.Current.Cache[(string)HttpContext.Current.Session["WEB_CACHE_KEY"]] == null) {
					// A per-user file is used only if it exists; its path, uppercased and stripped
					// of ".xml", "/" and "~", is appended to the key, so "C:\site\en.xml" gives
					// "Web:Titles:C:\SITE\EN". The key is stored in the session even when the file
					// does not exist, leaving that user on the default key; an empty file name
					// stores nothing, so the lookup repeats on each call.
					string tempFileName = CMS.Util.UsersHelper.getCurrentUserTranslationFile();
					
					if ( tempFileName != "" ) {
						
						// resolv file
						if (tempFileName.StartsWith("~"))
							tempFileName = HttpContext.Current.Server.MapPath(tempFileName);

						if (System.IO.File.Exists(tempFileName)) {
							titleFile = tempFileName;
							
							CACHE_KEY += ":"+tempFileName.Replace(".xml", "").Replace("/", "").Replace("~", "").ToUpper();
						}

						// save cache session
						HttpContext.Current.Session["WEB_CACHE_KEY"] = CACHE_KEY;
					}
				} else {
					// get cache key from session
					CACHE_KEY = HttpContext.Current.Session["WEB_CACHE_KEY"] as String;
				}
			}
			
			
			if (titleFile.StartsWith("~")) {
				titleFile = HttpContext.Current.Server.MapPath(titleFile);
			}

			String _retVal;
			// On a cache miss the file is parsed and stored under the key with a CacheDependency
			// on it, so editing the file evicts the entry and the next call reloads it. Items
			// lacking a key or value attribute are skipped by the empty catch; a repeated key is
			// added again, which NameValueCollection joins with a comma.
			if (HttpContext.Current.Cache[CACHE_KEY] == null) {

				XmlDocument xd = new XmlDocument();
				xd.Load(titleFile);

				XmlNodeList items = xd.SelectNodes("titles//item");
				NameValueCollection nvc = new NameValueCollection();

				for (int i = 0; i < items.Count; i++) {
					try {
						nvc.Add(items[i].Attributes["key"].InnerText, items[i].Attributes["value"].InnerText);
					} catch { ; }
				}

				HttpContext.Current.Cache.Insert(CACHE_KEY, nvc, new CacheDependency(titleFile));

				// An absent key yields null, whose ToString throws into the catch, so both absent
				// and empty titles fall back to the key without its "CMS:" prefix: "CMS:Home"
				// gives "Home".
				try {
					string _ret = nvc[key];
					_retVal = _ret.ToString() == "" ? key.Replace("CMS:", "") :  _ret;
				} catch {
					_retVal = key.Replace("CMS:", "");
				}

			} else {
				try {
					string _ret = ((System.Collections.Specialized.NameValueCollection)HttpContext.Current.Cache[CACHE_KEY])[key];
					_retVal = _ret.ToString() == "" ? key.Replace("CMS:", "") :  _ret;
				} catch {
					_retVal = key.Replace("CMS:", "");
				}
			}

			return _retVal;

		}
		
		public TitlesWeb() {

		}
	}
}
