/*
 * Checks StructureHelper's tree queries, caching, menu links, pretty URLs and admin-control
 * binding against the seeded structure rows, each inside Site.Run. Several tests change rows with
 * Site.Sql or edit websites.xml, then undo the change in a finally block and reload, because all
 * tests share one database and the cached structure. Ids and Urls flatten results into arrays, so
 * most assertions check order as well as content.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.WebControls;
using Xunit;

namespace CMS.Util.Tests
{
    /// <summary>The structure tree, menus and URLs, and the admin controls.</summary>
    public class StructureTests
    {
        private static int[] Ids(StructureCollection coll)
        {
            return coll.Cast<Structure>().Select(s => s.Id).ToArray();
        }

        private static string[] Urls(ArrayList menu)
        {
            return menu.Cast<myLink>().Select(l => l.Url).ToArray();
        }

        [Fact]
        public void StructureTree()
        {
            Site.Run(p =>
            {
                Assert.Equal("Latest News", StructureHelper.getById(3).Name);
                Assert.Equal(2, StructureHelper.getParentById(3).Id);
                Assert.Equal(1, StructureHelper.getRoot(3).Id);
                // The path runs from the node up to the root: 3, its parent 2, then root 1.
                Assert.Equal(new[] { 3, 2, 1 }, Ids(StructureHelper.getPath(3)));
                // Node 3 sits two steps below the root, which gives depth 2.
                Assert.Equal(2, StructureHelper.getDepth(3));
                // These are the direct children of 1 in stored order; 3 is a grandchild and is
                // left out.
                Assert.Equal(new[] { 2, 4, 5, 6, 7, 8 }, Ids(StructureHelper.getFirstChildren(1)));
                Assert.Equal(new[] { 3 }, Ids(StructureHelper.getFirstChildren("Home")));
                // An unknown name gives an empty collection rather than null.
                Assert.Empty(StructureHelper.getFirstChildren("Nowhere"));
                // All descendants are returned, the direct children first and the grandchild 3
                // after them.
                Assert.Equal(new[] { 2, 4, 5, 6, 7, 8, 3 }, Ids(StructureHelper.getChildren("Main")));
                Assert.Equal(new[] { 3 }, Ids(StructureHelper.getChildren(2)));
                // Sorted because only the membership of node and children is asserted, not their
                // order.
                Assert.Equal(new[] { 2, 3 }, Ids(StructureHelper.getNodeAndChildren("Home")).OrderBy(i => i));
                Assert.Equal(new[] { 2, 3 }, Ids(StructureHelper.getNodeAndChildren(2)).OrderBy(i => i));
                // Level 0 on node 3's path lists the root's children, and level 1 lists the
                // children of 2, which is just 3.
                Assert.Equal(new[] { 2, 4, 5, 6, 7, 8 }, Ids(StructureHelper.getLevelById(3, 0)));
                Assert.Equal(new[] { 3 }, Ids(StructureHelper.getLevelById(3, 1)));
                // With level 0 the title is the level-0 ancestor's name followed by a space;
                // without a level it is empty.
                Assert.Equal("Home ", StructureHelper.categoryTitle(3, 0));
                Assert.Equal("", StructureHelper.categoryTitle(3));
                Assert.Equal(new[] { 1 }, Ids(StructureHelper.getAll(true, true, true)));
                // Of the root's children, 5 and 8 are left out for the current website.
                Assert.Equal(new[] { 2, 4, 6, 7 }, Ids(StructureHelper.getAll4CurrentWebsite(true, true, true)));
                SearchHelper.RebuildPagesIndex();
                // ParentId 99 has no row, so the walk toward the root breaks; the reload is needed
                // because the structure is cached.
                Site.Sql("INSERT INTO [Structure] (Id, ParentId, Name) VALUES (9, 99, 'Orphan')");
                StructureHelper.reloadStructure();
                try
                {
                    Assert.Null(StructureHelper.getRoot(9));
                }
                finally
                {
                    // Deleted and reloaded in finally so the orphan never reaches other tests.
                    Site.Sql("DELETE FROM [Structure] WHERE Id = 9");
                    StructureHelper.reloadStructure();
                }
            });
        }

        [Fact]
        public void StructureIsCachedUntilReloaded()
        {
            Site.Run(p =>
            {
                // This first read fills the structure cache.
                Assert.NotNull(StructureHelper.getById(1));
                Site.Sql("INSERT INTO [Structure] (Id, ParentId, Name) VALUES (9, 1, 'Later')");
                try
                {
                    // A row inserted straight into the database stays invisible while the cached
                    // collection is in use.
                    Assert.Null(StructureHelper.getById(9));
                    Assert.IsType<StructureCollection>(HttpContext.Current.Cache["Cms:Util:Structure:All"]);
                    StructureHelper.clearStructureAndCache();
                    // Once the cache is cleared the new row is found; its HtmlTitle is empty
                    // because the insert set none.
                    Assert.Equal("", StructureHelper.getById(9).HtmlTitle);
                }
                finally
                {
                    Site.Sql("DELETE FROM [Structure] WHERE Id = 9");
                    StructureHelper.reloadStructure();
                }
                new StructureHelper();
                // Row 9 was deleted and the structure reloaded, so a new StructureHelper no longer
                // finds it.
                Assert.Null(StructureHelper.getById(9));
            });
        }

        [Fact]
        public void MenuLinks()
        {
            Site.Run(p =>
            {
                // The root's menu as seen from current node 3 has four entries; passing false
                // later gives five.
                ArrayList menu = StructureHelper.getMenuById(1, 3);
                Assert.Equal(new[] { "Home", "About us", "Start", "Partner" }, menu.Cast<myLink>().Select(l => l.Name));
                Assert.Equal(new[] { "default.aspx?id=2", "page.aspx?id=4", "default.aspx?id=2", "http://partner.example.org/" }, Urls(menu));
                myLink home = (myLink)menu[0];
                Assert.Equal("default.aspx", home.Filename);
                // Home lies on the path to node 3 and has children, but is not the current node
                // itself.
                Assert.True(home.NodeInPath && home.HasChildren && !home.Current);
                Assert.Equal("_blank", ((myLink)menu[3]).Target);
                // An external link still reports "missing.aspx" as its file name.
                Assert.Equal("missing.aspx", ((myLink)menu[3]).Filename);
                // With 2 as the current node, the third entry, whose URL points to node 2, is
                // marked Current.
                Assert.True(((myLink)StructureHelper.getMenuById(1, 2)[2]).Current);
                Assert.Equal(5, StructureHelper.getMenuById(1, 3, false).Count);
                Assert.Equal(Urls(menu), Urls(StructureHelper.getMenuByName("Main", 3)));
                Assert.Empty(StructureHelper.getMenuByName("Nowhere", 3));
                // A single node wrapped as a link is Current when it is the current node;
                // UrlNoRewrite keeps the page.aspx query-string form.
                myLink page = (myLink)StructureHelper.convertToMyArrayList(StructureHelper.getById(3), 3)[0];
                Assert.True(page.Current);
                Assert.Equal("page.aspx?id=3", page.UrlNoRewrite);
                // Node 5's templated URL is node 2's page, like the Start entry above; an unknown
                // id gives "#".
                Assert.Equal("default.aspx?id=2", StructureHelper.getTemplatedUrl(5));
                Assert.Equal("#", StructureHelper.getTemplatedUrl(99));
                // Lower case, diacritics removed, space to underscore, apostrophe to hyphen: "Ćao
                // Šime's" becomes "cao_sime-s".
                Assert.Equal("cao_sime-s", StructureHelper.clearString("Ćao Šime's"));
            });
        }

        [Fact]
        public void PrettyPathsAndRewrittenMenuLinks()
        {
            Site.Run(p =>
            {
                // With true the root's name "main" leads the path; names are cleaned as in
                // clearString, so "Latest News" becomes "latest_news".
                Assert.Equal("/main/home/latest_news/", StructureHelper.getPrettyPath(3, true));
                Assert.Equal("/home/latest_news/", StructureHelper.getPrettyPath(3, false));
                Assert.Equal("#", StructureHelper.getPrettyPath(99, false));
                // Turns URL rewriting on and drops the cached settings so the menus below see the
                // change.
                SetUrlRewriting("false", "true");
                try
                {
                    // With rewriting on, links become pretty paths, while the external link stays
                    // as it is.
                    Assert.Equal(new[] { "/home/", "/about/", "/home/", "http://partner.example.org/" }, Urls(StructureHelper.getMenuById(1, 3)));
                    // The fourth argument adds the root segment, as getPrettyPath does with true.
                    Assert.Equal("/main/home/", Urls(StructureHelper.getMenuById(1, 3, true, true))[0]);
                    Assert.Equal("page.aspx?id=4", ((myLink)StructureHelper.getMenuById(1, 3)[1]).UrlNoRewrite);
                }
                finally
                {
                    // Restored in finally so other tests keep the query-string URLs.
                    SetUrlRewriting("true", "false");
                }
            });
        }

        private static void SetUrlRewriting(string from, string to)
        {
            string file = HttpContext.Current.Server.MapPath("~/App_Data/websites.xml");
            // A plain text replace: if the current value is not "from", the file is left
            // unchanged.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"UrlRewriting\" value=\"" + from, "\"UrlRewriting\" value=\"" + to));
            // The key is built from the request host, the same key ServiceTests removes by its
            // literal value.
            HttpContext.Current.Cache.Remove("Zalnodor:WebsiteSettings:Cache" + HttpContext.Current.Request.Url.Host);
        }

        [Fact]
        public void StructureInAdminControls()
        {
            Site.Run(p =>
            {
                DropDownList pages = new DropDownList();
                StructureHelper.fillDropDown(ref pages);
                // The first item is blank, and the names after it carry their depth as a prefix: a
                // space for the root, one dash for its children.
                Assert.Equal(new[] { "", " Main", "- Home", "- About us" }, pages.Items.Cast<ListItem>().Take(4).Select(i => i.Text));
                Assert.Equal(8, pages.Items.Count);

                RadTreeView tree = new RadTreeView();
                // The name is stored HTML-encoded; getById returns it as stored, while the tree
                // binding below shows it decoded as "R&D".
                Site.Sql("UPDATE [Structure] SET Name = 'R&amp;D' WHERE Id = 8");
                StructureHelper.reloadStructure();
                try
                {
                    StructureHelper.Bind(ref tree, false);
                    Assert.Equal("R&amp;D", StructureHelper.getById(8).Name);
                }
                finally
                {
                    Site.Sql("UPDATE [Structure] SET Name = 'Hidden' WHERE Id = 8");
                    StructureHelper.reloadStructure();
                }
                // The tree was bound before the name was restored, so its nodes keep the values
                // from that binding.
                RadTreeNode main = Assert.Single(tree.Nodes);
                Assert.Equal("id: 1", main.ToolTip);
                Assert.Equal(new[] { "Home", "About us", "Start", "Partner", "Members", "R&D" }, main.Nodes.Select(n => n.Text));
                Assert.Equal("Latest News", Assert.Single(main.Nodes[0].Nodes).Text);
                // Each node's icon is checked at positions 0, 2, 4 and 5: a redirect, protected
                // and plain page each get their own image.
                Assert.Equal(new[] { "page_blue_text.gif", "page_white_redirect.gif", "page_blue_text_protected.gif", "page_white_text.gif" }, new[] { 0, 2, 4, 5 }.Select(i => main.Nodes[i].Image));
                Site.LogIn("2");
                StructureHelper.Bind(ref tree);
                // With user 2 logged in, the one-argument Bind yields only nodes 2 and 3.
                Assert.Equal(new[] { "2", "3" }, tree.GetAllNodes().Select(n => n.Value));

                StructureHelper.BindForLoadOnDemand(ref tree, false);
                // Load-on-demand binds only the root, leaving its children to a server callback.
                Assert.Equal(ExpandMode.ServerSideCallBack, Assert.Single(tree.Nodes).ExpandMode);
                // With these arguments the root is expanded and Home is loaded and selected, while
                // Home's own children stay deferred.
                StructureHelper.BindForLoadOnDemand(ref tree, false, "2", "1,2,", "1,0,");
                RadTreeNode home = Assert.Single(tree.Nodes[0].Nodes);
                Assert.True(tree.Nodes[0].Expanded && home.Selected);
                Assert.Equal(ExpandMode.ServerSideCallBack, home.ExpandMode);
                RadTreeNodeEventArgs click = new RadTreeNodeEventArgs { NodeClicked = home };
                // Expanding the clicked node loads its children into it.
                StructureHelper.expandNode(ref click);
                Assert.Equal("Latest News", Assert.Single(home.Nodes).Text);

                DropDownList levels = new DropDownList();
                RecursiveDropDown.Create(StructureHelper.getNodeAndChildren(1), ref levels);
                // The recursive list adds one dash per level below the root.
                Assert.Equal(new[] { " Main", "- Home", "-- Latest News" }, levels.Items.Cast<ListItem>().Take(3).Select(i => i.Text));
            });
        }
    }
}
