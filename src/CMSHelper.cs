/*
 * Answers whether the request comes from an authenticated user whose session also holds an ADMIN
 * entry; both must hold for admin preview mode.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace CMS.Util
{
    public class CMSHelper
    {
        public static bool IsAdminInPreviewMode()
        {
            return HttpContext.Current.User.Identity.IsAuthenticated && HttpContext.Current.Session["ADMIN"] != null;
        }

        public CMSHelper()
        {
        }
    }
}
