/*
 * Two get-or-create lookups by key: one in the current session state and one in the
 * application-wide HttpRuntime cache. A stored value is returned only when its runtime type is
 * exactly T. Otherwise createDefault builds a value, which is stored under the key, except that
 * the cache version does not store null results.
 */
using System.Data.SqlClient;

using System.Web.UI;
using System.Web.UI.WebControls;


using CMS.Core.Db;

namespace CMS.Util.Helper
{
    public class SessionHelper
    {
        public T Get<T>(string key,
                             CreateDefault<T> createDefault)
        {
            T result;
            // An exact type match is required, so a stored subclass of T is replaced by a fresh
            // default.
            if (Session != null && Session[key] != null && Session[key].GetType() == typeof(T))
                result = (T)Session[key];
            else
            {
                result = createDefault();
                // Without a current request or session state there is nowhere to remember it.
                if (Session != null)
                    Session[key] = result;
            }
            return result;
        }

        private static System.Web.SessionState.HttpSessionState Session
        {
            get
            {
                if (System.Web.HttpContext.Current != null)
                    return System.Web.HttpContext.Current.Session;
                else
                    return null;
            }
        }
    }

    public class CacheHelper
    {
        public delegate T CreateDefault<T>();
        public T Get<T>(string key,
                             CreateDefault<T> createDefault)
        {
            T result;
            if (System.Web.HttpRuntime.Cache[key] != null &&
                System.Web.HttpRuntime.Cache[key].GetType() == typeof(T))
                result = (T)System.Web.HttpRuntime.Cache[key];
            else
            {
                result = createDefault();
                if (result != null)
                    System.Web.HttpRuntime.Cache[key] = result;
            }
            return result;
        }
    }


}
