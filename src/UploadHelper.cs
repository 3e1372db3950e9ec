/*
 * Saves an uploaded file, from either a NeatUpload InputFile or an HttpPostedFile, into a
 * subfolder of the configured upload path and reports where it went. Both overloads build the
 * app-relative and physical folders and create the folder if needed. They then clean the name with
 * Prepare.FilenameForDisk, pick a name not yet on disk, and write the file. Each returns a
 * myFileInfo holding both folders and the final name.
 */
using System;
using Brettle.Web.NeatUpload;
using System.Web;
using System.IO;

namespace CMS.Util
{
    public class UploadHelper
    {
        private static string CACHE_KEY = "CMS:DEFAULT_UPLOAD_FOLDER:Cache";
        private static volatile string _DEFAULT_UPLOAD_FOLDER ;

        public UploadHelper()
        {
            if (new WebConfig("CMS/Postavke")["CMS:Default_Upload_Folder"] != "") 
                _DEFAULT_UPLOAD_FOLDER = new WebConfig("CMS/Postavke")["CMS:Default_Upload_Folder"];
        }
        
        /// <summary>
        /// The upload root is read from the website settings on each access.
        /// </summary>
        public static string DEFAULT_UPLOAD_FOLDER
        {
            get {
                return WebsiteSettings.Settings.UploadedImagePath;
            }
        }

        public static myFileInfo MoveInputFile(ref InputFile f, string local_folder)
        {

            // For example, root "uploads/" and local_folder "img" give "uploads/img/", and
            // "~/uploads/img/" once doubled slashes are collapsed.
            string file_folder = DEFAULT_UPLOAD_FOLDER + local_folder + "/";
            string aspnet_folder = "~/" + file_folder;
            aspnet_folder = aspnet_folder.Replace("//", "/");

            // When the application is not at the site root, its virtual path is prefixed and
            // doubled slashes are collapsed before mapping to a physical folder.
            if (HttpContext.Current.Request.ApplicationPath != "/")
                file_folder = HttpContext.Current.Request.ApplicationPath + file_folder;
            file_folder = file_folder.Replace("//", "/");
            file_folder = HttpContext.Current.Server.MapPath(file_folder);

            if (!Directory.Exists(file_folder))
                Directory.CreateDirectory(file_folder);



            string fileName = Prepare.FilenameForDisk(f.FileName);
            int dotIndex = fileName.LastIndexOf(".");
            // A name without a dot gets no extension, and any number is appended at its end.
            string fileNameBase = dotIndex >= 0 ? fileName.Substring(0, dotIndex) : fileName;
			string fileNameExtension = dotIndex >= 0 ? fileName.Substring(dotIndex) : "";
			int fileNumber = 1;
			// Numbers are inserted before the extension until a free name is found: if photo.jpg
			// exists the file becomes photo1.jpg, then photo2.jpg if that exists too.
			while (File.Exists(file_folder + "\\" + fileName))
				fileName = fileNameBase + (fileNumber++).ToString() + fileNameExtension;
            f.MoveTo(file_folder + "\\" + fileName, MoveToOptions.Overwrite);


            myFileInfo mfi = new myFileInfo();
                        mfi.ASPNetFolder = aspnet_folder;
                        mfi.FileSystemFolder = file_folder;
                        mfi.FileName = fileName;
            return mfi;
        }

        public static myFileInfo MoveInputFile(ref HttpPostedFile f, string local_folder)
        {

            string file_folder = DEFAULT_UPLOAD_FOLDER + local_folder + "/";
            string aspnet_folder = "~/" + file_folder;
            aspnet_folder = aspnet_folder.Replace("//", "/");

            if (HttpContext.Current.Request.ApplicationPath != "/")
                file_folder = HttpContext.Current.Request.ApplicationPath + file_folder;
            file_folder = file_folder.Replace("//", "/");
            file_folder = HttpContext.Current.Server.MapPath(file_folder);

            if (!Directory.Exists(file_folder))
                Directory.CreateDirectory(file_folder);



            string fileName = Prepare.FilenameForDisk(f.FileName);
            int dotIndex = fileName.LastIndexOf(".");
            string fileNameBase = dotIndex >= 0 ? fileName.Substring(0, dotIndex) : fileName;
            string fileNameExtension = dotIndex >= 0 ? fileName.Substring(dotIndex) : "";
            int fileNumber = 1;
            // This uses the same numbering as the InputFile overload, and SaveAs then writes the
            // posted file to the chosen path.
            while (File.Exists(file_folder + "\\" + fileName))
                fileName = fileNameBase + (fileNumber++).ToString() + fileNameExtension;
            f.SaveAs(file_folder + "\\" + fileName);


            myFileInfo mfi = new myFileInfo();
            mfi.ASPNetFolder = aspnet_folder;
            mfi.FileSystemFolder = file_folder;
            mfi.FileName = fileName;
            return mfi;
        }
    }
}
