/*
 * Builds HTML img tags and image URLs from paths that may start with ~, optionally inserting a
 * subfolder before the file name, and saves System.Drawing images as JPEG. The resized variants
 * name that subfolder WxH after the target size. When the resized copy is missing but the original
 * exists, they create it first by copying the original and passing the copy to
 * FreeImageHelper.ResizeClipped. The save methods look up the JPEG encoder through GetEncoderInfo
 * and write to a file or to the current response.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using System.Web;
using System.Web.Security;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;



namespace CMS.Util
{
    public class ImageHelper
    {
        public ImageHelper()
        {
        }
        /// <summary>
        /// A leading ~ is resolved through the page, then the subfolder is inserted before the last
        /// path segment. For example, /img/a.jpg with subFolder thumbs gives /img/thumbs/a.jpg. An
        /// empty subFolder or a path with no slash is left unchanged.
        /// </summary>
        public static string getFilePath(string imagePath, string subFolder, Page p)
        {
            string path = imagePath;
            if (path.StartsWith("~"))
                path = p.ResolveUrl(path);
            if (subFolder != "" && path.IndexOf("/") > -1)
                path = path.Substring(0, path.LastIndexOf('/')) + "/" + subFolder + path.Substring(path.LastIndexOf('/'));
            return path;
        }

        public static string renderTag(string src, int border)
        {
            // A negative border omits the border attribute, while zero or more writes it.
            if (border >= 0)
                return string.Format("<img src=\"{0}\" border=\"{1}\" alt=\"\" />", src, border);
            else
                return string.Format("<img src=\"{0}\" alt=\"\" />", src);
        }

        /// <summary>
        /// Width and height attributes are added only when positive, so width 100 and height 0 add
        /// just width="100". They are placed between src and border.
        /// </summary>
        public static string renderTag(string src, string subFolder, int border, Page p ,int width, int height)
        {
            if (src.StartsWith("~"))
                src = p.ResolveUrl(src);
            if (subFolder != "" && src.IndexOf("/") > -1)
                src = src.Substring(0, src.LastIndexOf('/')) + "/" + subFolder + src.Substring(src.LastIndexOf('/'));

            string dims = "";
            if (width > 0)
                dims += " width=\"" + width + "\"";
            if (height > 0)
                dims += " height=\"" + height + "\"";
            if (border >= 0)
                return string.Format("<img src=\"{0}\"{2} border=\"{1}\" alt=\"\" />", src, border, dims);
            else
                return string.Format("<img src=\"{0}\"{1} alt=\"\" />", src, dims);
        }
        public static string renderTag(string src, string subFolder, int border, Page p)
        {
            return renderTag(src, subFolder, border, p, 0, 0);
        }
        /// <summary>
        /// Resolves ~ with VirtualPathUtility.ToAbsolute instead of a Page, so it relies on the
        /// running web application.
        /// </summary>
        public static string renderTag(string src, string subFolder, int border)
        {
            if (src.StartsWith("~"))
                src = VirtualPathUtility.ToAbsolute(src);
            if (subFolder != "" && src.IndexOf("/") > -1)
                src = src.Substring(0, src.LastIndexOf('/')) + "/" + subFolder + src.Substring(src.LastIndexOf('/'));
            if (border >= 0)
                return string.Format("<img src=\"{0}\" border=\"{1}\" alt=\"\" />", src, border);
            else
                return string.Format("<img src=\"{0}\" alt=\"\" />", src);
        }

        /// <summary>
        /// For ~/img/a.jpg at 200 by 150, test keeps the resolved original path, and src gains a
        /// 200x150 folder, giving /img/200x150/a.jpg when the app root is /. Absolute http or https
        /// sources return an empty string instead of a tag.
        /// </summary>
        public static string renderTagResized(string src, int border, Page p, int width, int height)
        {
            string test = "";
            string subFolder = width.ToString() + "x" + height.ToString();
            if (src.StartsWith("http://") || src.StartsWith("https://"))
                return "";
            if (src.StartsWith("~"))
                src = p.ResolveUrl(src);
            test = src;
            if (subFolder != "" && src.IndexOf("/") > -1)
                src = src.Substring(0, src.LastIndexOf('/')) + "/" + subFolder + src.Substring(src.LastIndexOf('/'));
            // If the resized copy already exists, nothing on disk is touched. If the original is
            // also missing, the tag still points at the absent resized path.
            if (!System.IO.File.Exists(p.Server.MapPath(src)))
                if (System.IO.File.Exists(p.Server.MapPath(test)))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(p.Server.MapPath(test));
                    // The mapped directory plus a backslash and the subfolder is the folder that
                    // src maps to, and the copy made there is resized in place.
                    if (!System.IO.Directory.Exists(fi.Directory.FullName + @"\" + subFolder))
                        System.IO.Directory.CreateDirectory(fi.Directory.FullName + @"\" + subFolder);
                    System.IO.File.Copy(p.Server.MapPath(test), p.Server.MapPath(src));
                    FreeImageHelper.ResizeClipped(p.Server.MapPath(src), width, height, true);
                }
            if (border >= 0)
                return string.Format("<img src=\"{0}\" border=\"{1}\" alt=\"\" />", src, border);
            else
                return string.Format("<img src=\"{0}\" alt=\"\" />", src);
        }
        /// <summary>
        /// Follows the same steps as the Page overload but maps paths through HttpContext.Current,
        /// so it needs a current request.
        /// </summary>
        public static string renderTagResized(string src, int border, int width, int height)
        {
            string test = "";
            string subFolder = width.ToString() + "x" + height.ToString();
            if (src.StartsWith("http://") || src.StartsWith("https://"))
                return "";
            if (src.StartsWith("~"))
                src = VirtualPathUtility.ToAbsolute(src); 
            test = src;
            if (subFolder != "" && src.IndexOf("/") > -1)
                src = src.Substring(0, src.LastIndexOf('/')) + "/" + subFolder + src.Substring(src.LastIndexOf('/'));
            if (!System.IO.File.Exists(HttpContext.Current.Server.MapPath(src)))
                if (System.IO.File.Exists(HttpContext.Current.Server.MapPath(test)))
                {
                    System.IO.FileInfo fi = new System.IO.FileInfo(HttpContext.Current.Server.MapPath(test));
                    if (!System.IO.Directory.Exists(fi.Directory.FullName + @"\" + subFolder))
                        System.IO.Directory.CreateDirectory(fi.Directory.FullName + @"\" + subFolder);
                    System.IO.File.Copy(HttpContext.Current.Server.MapPath(test), HttpContext.Current.Server.MapPath(src));
                    FreeImageHelper.ResizeClipped(HttpContext.Current.Server.MapPath(src), width, height, true);
                }
            if (border >= 0)
                return string.Format("<img src=\"{0}\" border=\"{1}\" alt=\"\" />", src, border);
            else
                return string.Format("<img src=\"{0}\" alt=\"\" />", src);
        }
        /// <summary>
        /// Passes border 0, so the tag carries border="0".
        /// </summary>
        public static string renderTag(string src)
        {
            return renderTag(src, 0);
        }


        private static string staticHost = "http://static.example";

        /// <summary>
        /// The cached file name is the Encryption.MD5Hash text of the resolved path followed by x,
        /// width, x, height and .jpg. Each source and size pair therefore gets its own file under
        /// ~/images/TEMP/.
        /// </summary>
        public static string imageThumb(string filename, int width, int height)
        {
            if (filename.StartsWith("~"))
                filename = FileHelper.ResolveUrl(filename);
            string filename_thumb = Encryption.MD5Hash(filename) + "x" + width + "x" + height + ".jpg";

            string fullPath = HttpContext.Current.Server.MapPath("~/images/TEMP/") + filename_thumb;

            if (File.Exists(fullPath))
            {
                return FileHelper.ResolveUrl("~/images/TEMP/" + filename_thumb);
            }
            else
            {
                // When no cached thumbnail exists, the URL points to the generating page instead.
                return FileHelper.ResolveUrl("~/admin/utils/browser/thumb.aspx") + "?filename=" + HttpUtility.UrlEncode(filename);
                
            }
        }

        #region image compression

        /// <summary>
        /// Scans the installed encoders in order for an exact, case-sensitive MIME type match and
        /// returns null when none matches.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(String sParMimeType)
        {

            int iCounter;
            ImageCodecInfo[] icArrCodecs;

            icArrCodecs = ImageCodecInfo.GetImageEncoders();

            for (iCounter = 0; iCounter < icArrCodecs.Length; iCounter++)
            {

                if (icArrCodecs[iCounter].MimeType == sParMimeType)
                {

                    return icArrCodecs[iCounter];

                }

            }

            return null;

        }


        /// <summary>
        /// A location of exactly OutputStream writes the JPEG to the current response instead of a
        /// file. With dispose true, the image is disposed after saving; the ref parameter is not
        /// reassigned, so the caller's variable then refers to a disposed image.
        /// </summary>
        public static void SavePhoto(ref System.Drawing.Image imgParPhoto, String sParSaveLocation, bool dispose)
        {

            if (sParSaveLocation == "OutputStream")
                imgParPhoto.Save(HttpContext.Current.Response.OutputStream, System.Drawing.Imaging.ImageFormat.Jpeg);
            else
            {
                imgParPhoto.GetThumbnailImage(imgParPhoto.Width, imgParPhoto.Height, null, new IntPtr()).Dispose();

                imgParPhoto.Save(sParSaveLocation, System.Drawing.Imaging.ImageFormat.Jpeg);
            }

            if (dispose)
                imgParPhoto.Dispose();

        }


        /// <summary>
        /// Works like SavePhoto but saves through the JPEG codec with an explicit quality
        /// parameter.
        /// </summary>
        public static void CompressAndSavePhoto(ref System.Drawing.Image imgParPhoto, String sParSaveLocation, long compression_level, bool dispose)
        {

            ImageCodecInfo myImageCodecInfo;


            System.Drawing.Imaging.Encoder myEncoder;


            EncoderParameter myEncoderParameter;


            EncoderParameters myEncoderParameters;


            // Get an ImageCodecInfo object that represents the JPEG codec.

            myImageCodecInfo = GetEncoderInfo("image/jpeg");


            // Create an Encoder object based on the GUID


            // for the Quality parameter category.

            myEncoder = System.Drawing.Imaging.Encoder.Quality;


            // Create an EncoderParameters object.


            // An EncoderParameters object has an array of EncoderParameter


            // objects. In this case, there is only one


            // EncoderParameter object in the array.


            myEncoderParameters = new EncoderParameters(1);


            // The long overload passes compression_level as the JPEG Quality value, which GDI+
            // takes from 0 to 100; lower values give smaller files with more loss, for example 75.
            myEncoderParameter = new EncoderParameter(myEncoder, compression_level);

            myEncoderParameters.Param[0] = myEncoderParameter;

            if (sParSaveLocation == "OutputStream")
                imgParPhoto.Save(HttpContext.Current.Response.OutputStream, myImageCodecInfo, myEncoderParameters);
            else
            {
                imgParPhoto.GetThumbnailImage(imgParPhoto.Width, imgParPhoto.Height, null, new IntPtr()).Dispose();

                imgParPhoto.Save(sParSaveLocation, myImageCodecInfo, myEncoderParameters);
            }

            if (dispose)
                imgParPhoto.Dispose();

        }


        /// <summary>
        /// Unlike CompressAndSavePhoto, file save errors are logged through Logger.PublishException
        /// instead of thrown, so the dispose step still runs. Errors while writing to the response
        /// stream still propagate.
        /// </summary>
        public static void CompressAndSavePhotoV2(ref System.Drawing.Image imgParPhoto, String sParSaveLocation, long compression_level, bool dispose)
        {
            ImageCodecInfo myImageCodecInfo;
            System.Drawing.Imaging.Encoder myEncoder;
            EncoderParameter myEncoderParameter;
            EncoderParameters myEncoderParameters;

            myImageCodecInfo = GetEncoderInfo("image/jpeg");
            myEncoder = System.Drawing.Imaging.Encoder.Quality;
            myEncoderParameters = new EncoderParameters(1);
            myEncoderParameter = new EncoderParameter(myEncoder, compression_level);
            myEncoderParameters.Param[0] = myEncoderParameter;

            if (sParSaveLocation == "OutputStream")
                imgParPhoto.Save(HttpContext.Current.Response.OutputStream, myImageCodecInfo, myEncoderParameters);
            else
            {
                try
                {
                    imgParPhoto.Save(sParSaveLocation, myImageCodecInfo, myEncoderParameters);
                }
                catch (Exception e)
                {
                    Logger.PublishException(e);
                }
            }

            if (dispose)
                imgParPhoto.Dispose();

        }

        #endregion

    }
}
