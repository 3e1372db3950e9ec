/*
 * Reads facts about the logged-in user, whose identity name is parsed as the numeric user id and
 * looked up through the user and role repositories. Most lookups turn any failure into a default:
 * 0, an empty string, null or an error text. The translation file path is cached in the session
 * after the first successful read.
 */
using System;
using System.Web;

namespace CMS.Util
{
    public class UsersHelper
    {
        public UsersHelper()
        {
        }

        public static bool IsAdministrator
        {
            get
            {
                // Role id 1 counts as administrator; a failed lookup yields 0, which never does.
                return getCurrentUserRole() == 1;
            }
        }

        /// <summary>
        /// get role for logged in user
        /// </summary>
        /// <returns></returns>
        public static int getCurrentUserRole()
        {
            try
            {
                // Uses the first role record; a non-numeric identity, an unknown user or no roles
                // all return 0.
                return CMS.DAL.SqlClient.UserRolesRepositoryBase.Current.GetByUserId(int.Parse(HttpContext.Current.User.Identity.Name))[0].RoleId;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// get starting node for logged in user
        /// </summary>
        /// <returns></returns>
        public static int getCurrentUserStartingNode()
        {
            try
            {
                User user = CMS.DAL.SqlClient.UserRepositoryBase.Current.GetById(int.Parse(HttpContext.Current.User.Identity.Name))[0];
                return user.StartingStructureId;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// get translations file for current user
        /// </summary>
        /// <returns></returns>
        public static string getCurrentUserTranslationFile()
        {
            //za svaki slucaj :)
            if (HttpContext.Current.Session["CURRENT_USER_TRANSLATION_FILE"] == null)
            {
                try
                {
                    // Loaded once per session, so later changes to the user's setting are not seen
                    // until a new session. A failure returns "" without storing anything, so the
                    // next call tries again.
                    User user = CMS.DAL.SqlClient.UserRepositoryBase.Current.GetById(int.Parse(HttpContext.Current.User.Identity.Name))[0];
                    HttpContext.Current.Session["CURRENT_USER_TRANSLATION_FILE"] = user.CMSTranslations;
                }
                catch
                {
                    return "";
                }
            }
            return HttpContext.Current.Session["CURRENT_USER_TRANSLATION_FILE"] as string;
        }

        public static bool authenticateUser(string username, string password, ref int UserId)
        {
            bool isAuthenticated = false;
            // Apostrophes are doubled so they stay inside the quoted filter value, e.g. O'Neil
            // gives Username='O''Neil'.
            string safeUsername = username == null ? null : username.Replace("'", "''");
            UserCollection users = CMS.DAL.SqlClient.UserRepositoryBase.Current.Search(string.Format("Username='{0}'", safeUsername), "Id");
            for (int i = 0; i < users.Count; i++)
            {
                // The first user with an exactly equal password sets UserId and returns true; with
                // no match UserId is left unchanged and false is returned.
                if (users[i].Password == password)
                {
                    UserId = users[i].Id;
                    return true;
                }
            }
            return isAuthenticated;
        }

        /// <summary>
        /// Get user object by Id
        /// </summary>
        /// <param name="Id"></param>
        /// <returns>User,null</returns>
        public static User getById(string Id)
        {
            try
            {
                // A null or non-numeric id returns null.
                return getById(int.Parse(Id));
            }
            catch { return null; }
        }

        /// <summary>
        /// Get user object by Id
        /// </summary>
        /// <param name="Id"></param>
        /// <returns>User,null</returns>
        public static User getById(int Id)
        {
            try
            {
                return CMS.DAL.SqlClient.UserRepositoryBase.Current.GetById(Id)[0];
            }
            catch { return null; }
        }

        public static string getUserInfo()
        {
            // Unlike the other lookups, this one throws when the identity name is not numeric.
            return getUserInfo(int.Parse(HttpContext.Current.User.Identity.Name));
        }

        public static string getUserInfo(int id)
        {
            try
            {
                User user = getById(id);
                // A failed lookup gives null here, and the resulting exception turns into the
                // fixed error text.
                return user.Name + "; e-mail:" + user.Email + "; (last login: " + user.LoginLast + ")";
            }
            catch { return "error getting user info"; }
        }
    }
}
