/*
 * Tests for the admin menu, role–module lookups and user helpers, each run inside Site.Run against
 * fixture data. Site.LogIn sets the current user, and the menu and current-user helpers read that
 * user, so order matters: assertions made before a login see nobody.
 */
using System.Linq;
using CMS.DAL.Factories;
using Telerik.WebControls;
using Xunit;

namespace CMS.Util.Tests
{
    /// <summary>The CMS admin menu, roles and modules, and users.</summary>
    public class UsersAndRolesTests
    {
        [Fact]
        public void CmsAdminMenu()
        {
            Site.Run(p =>
            {
                // With no one logged in, the menu is empty rather than null.
                Assert.Empty(CMSMenuHelper.getMenu());
                Site.LogIn("2");
                Assert.Equal(new[] { "CMS:Structure" }, CMSMenuHelper.getMenu().Cast<CMSMenu>().Select(m => m.Name));
                // The id argument selects the child entries of that menu entry.
                Assert.Equal(new[] { "CMS:Pages" }, CMSMenuHelper.getMenu(1).Cast<CMSMenu>().Select(m => m.Name));
                Site.LogIn("1");
                Assert.Equal(new[] { 1, 2 }, CMSMenuHelper.getMenu().Cast<CMSMenu>().Select(m => m.Id));
                RadTreeView tree = new RadTreeView();
                // Bind fills the tree it is given, nesting child entries under their parent nodes.
                CMSMenuHelper.Bind(ref tree);
                Assert.Equal(new[] { "Site structure", "Users" }, tree.Nodes.Select(n => n.Text));
                Assert.Equal("Pages", Assert.Single(tree.Nodes[0].Nodes).Text);
            });
        }

        [Fact]
        public void RolesAndModules()
        {
            Site.Run(p =>
            {
                Assert.Equal(new[] { "Administrator", "Editor" }, ModuleRoleHelper.getByModuleId(1).Cast<Roles>().Select(r => r.Name));
                // An unknown module id yields an empty list.
                Assert.Empty(ModuleRoleHelper.getByModuleId(99));
                Assert.Equal(new[] { "Administrator" }, CMSMenuRolesHelper.getByCMSMenuId(2).Cast<Roles>().Select(r => r.Name));
                Assert.Equal(new[] { "News" }, ModuleHelper.getByRole(2).Cast<Module>().Select(m => m.Name));
                Assert.Equal(2, ModuleHelper.getByRole(1).Count);
            });
        }

        [Fact]
        public void Users()
        {
            Site.Run(p =>
            {
                int id = 0;
                // On success the user id is written through the ref argument.
                Assert.True(UsersHelper.authenticateUser("admin", "secret", ref id));
                Assert.Equal(1, id);
                Assert.Equal("Page Editor", UsersHelper.getById("2").Name);
                // Only a prefix is checked because the text ends with the last login time.
                Assert.StartsWith("Site Admin; e-mail:admin@example.org; (last login: ", UsersHelper.getUserInfo(1));
                // This is checked before any login in this test.
                Assert.False(UsersHelper.IsAdministrator);
                Site.LogIn("2");
                Assert.Equal(2, UsersHelper.getCurrentUserRole());
                Assert.Equal(2, UsersHelper.getCurrentUserStartingNode());
                // A user with no translation file gets an empty string.
                Assert.Equal("", UsersHelper.getCurrentUserTranslationFile());
                Assert.StartsWith("Page Editor;", UsersHelper.getUserInfo());
                Assert.False(CMSHelper.IsAdminInPreviewMode());
                // Preview mode follows the session's ADMIN flag.
                p.Session["ADMIN"] = true;
                Assert.True(CMSHelper.IsAdminInPreviewMode());
                Site.LogIn("1");
                Assert.True(UsersHelper.IsAdministrator);
            });
        }

        [Fact]
        public void UnknownUsersAndWrongPasswordsAreRefused()
        {
            Site.Run(p =>
            {
                int id = 0;
                Assert.False(UsersHelper.authenticateUser("admin", "wrong", ref id));
                // A user name containing quotes is refused, and after both failures id is still 0.
                Assert.False(UsersHelper.authenticateUser("x' OR '1'='1", "secret", ref id));
                Assert.Equal(0, id);
                // A non-numeric id string gives null.
                Assert.Null(UsersHelper.getById("two"));
                Assert.Null(UsersHelper.getById(99));
                // A missing user gives this message, not an exception.
                Assert.Equal("error getting user info", UsersHelper.getUserInfo(99));
                Assert.Equal(0, UsersHelper.getCurrentUserStartingNode());
            });
        }
    }
}
