/*
 * Defines numeric codes for file categories and file-browser display modes.
 */
using System.Web;
using FreeImageAPI;

namespace CMS.Util
{
    public enum FileType {
        IMAGE = 1,
        FILE = 2,
        FLASH = 3,
        MEDIA = 4
    }

    public enum FileBrowserRenderType
    {
        LIST = 1,
        THUMBS = 2
    }
}
