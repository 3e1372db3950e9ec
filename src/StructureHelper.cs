/*
 * Caches the whole site structure, a tree of nodes linked by ParentId, in a static field mirrored
 * in the ASP.NET cache, and answers navigation questions from it: ancestors, descendants, depth,
 * paths and URLs. Most lookups go through the All property, which reloads from the repository when
 * the field is empty. reloadStructure replaces both the field and the cache entry, so repository
 * changes show only after it runs, and it needs HttpContext.Current. convertToMyArrayList turns
 * nodes into myLink menu entries with plain or rewritten URLs, and the Bind methods feed Telerik
 * RadTreeViews, either whole or one level at a time with expandNode supplying children on
 * callback.
 */
using System;
using System.ComponentModel;

namespace CMS.Util
{
    public class StructureHelper
    {
        /// <summary>
        /// The constructor only refreshes the shared static field. An empty cache entry triggers a
        /// reload, and an entry that cannot be cast to StructureCollection is replaced by a reload
        /// too.
        /// </summary>
        public StructureHelper()
        {
            if (System.Web.HttpContext.Current.Cache[CacheKey.StructureALL] == null)
                reloadStructure();
            else
            {
                try
                {
                    all = (CMS.StructureCollection)System.Web.HttpContext.Current.Cache[CacheKey.StructureALL];
                }
                catch
                {
                    reloadStructure();
                }
            }            
        }

        /// <summary>
        /// A separate copy loaded straight from the repository by fillDropDown and read by its
        /// addRecursive; being static, it is shared by all callers.
        /// </summary>
        private static CMS.StructureCollection tmpSColl;
        /// <summary>
        /// Shared by every request in the application. It starts empty, so the first access through
        /// All loads it.
        /// </summary>
        private static CMS.StructureCollection all = new StructureCollection();
        private static CMS.StructureCollection All
        {
            // An empty collection counts as not loaded, so a site with no nodes reloads on every
            // access.
            get {if (all.Count==0) { reloadStructure(); return all; }
                return all;
            }
        }

        //update the structure and refresh cache
        public static void clearStructureAndCache()
        {
            reloadStructure();
        }
        

        /// <summary>
        /// returns root structure
        /// </summary>
        public static CMS.Structure getRoot(int id)
        {
            // Climbs parent links until a node with ParentId 0. If some parent id is not found,
            // the loop ends with null and null is returned, while an unknown starting id gives a
            // new empty Structure instead.
            CMS.Structure s = All.Find(CMS.StructureColumns.Id, id);
            if (s != null)
            {
                while (s != null && s.ParentId != 0)
                {
                    s = All.Find(CMS.StructureColumns.Id, s.ParentId);
                }
                return s;
            }              
            
                return new Structure();            
        }

        /// <summary>
        /// get path to structure [(/)direct parent ... parent(/)...(/)id]
        /// </summary>
        public static CMS.StructureCollection getPath(int id)
        {
            // The node comes first and the top-level node last: for a chain 1 → 5 → 9, getPath(9)
            // returns [9, 5, 1]. An unknown id gives an empty collection.
            CMS.Structure s = All.Find(CMS.StructureColumns.Id, id);
            CMS.StructureCollection coll = new StructureCollection();

            while (s != null)
            {
                coll.Add(s);
                s = All.Find(CMS.StructureColumns.Id, s.ParentId);
            }

            return coll;
        }

        /// <summary>
        /// returns first children for this structure 
        /// </summary>
        public static CMS.StructureCollection getFirstChildren(int structureId)
        {
            return All.FindAll(CMS.StructureColumns.ParentId, structureId);
        }

        /// <summary>
        /// Uses the first node with this exact name; no match yields an empty collection.
        /// </summary>
        public static CMS.StructureCollection getFirstChildren(string structureName)
        {
            CMS.Structure s = All.Find(CMS.StructureColumns.Name, structureName);
            if (s == null)
                return new StructureCollection();
            return All.FindAll(CMS.StructureColumns.ParentId, s.Id);
        }
        

        /// <summary>
        /// creates categories title in format: (sub)Category->(sub...)? for this :id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string categoryTitle(int id)
        {
            return categoryTitle(id, 1);            
        }

        /// <summary>
        /// creates categories title in format: (sub)Category->(sub...)? for this :id
        /// </summary>
        /// <param name="noSkipped">Specifise how many nodes will be skipped from title generation</param>
        /// <returns></returns>
        public static string categoryTitle(int id, int noSkipped)
        {
            // Index 0, the node itself, and the last noSkipped + 1 entries at the top of the path
            // are left out, and each remaining title is prepended so higher ancestors come first.
            // For path [9, 7, 5, 3, 1] and noSkipped 1, the loop visits 7 then 5 and builds "> T5
            // > T7 "; Substring(2) then returns "T5 > T7 ", keeping the trailing space.
            CMS.StructureCollection scoll = getPath(id);
            string ime = "";
            if (scoll.Count >= (1 + noSkipped))
            {
                for (int i = 1; i < scoll.Count - (noSkipped + 1); i++)
                {
                    ime = "> " + scoll[i].HtmlTitle + " " + ime;
                }
                // Only text longer than three characters is returned, so a loop that ran zero
                // times gives "".
                if (ime.Length > 3)
                    return ime.Substring(2);
                return "";
            }
            return "";
        }

        public static int getDepth(int id)
        {
            // Counts parent steps up to the top level. A top-level node has depth 0, and in the
            // chain 1 → 5 → 9 node 9 has depth 2; an unknown id also gives 0.
            CMS.Structure s = All.Find(CMS.StructureColumns.Id, id);

            if (s == null) return 0;

            int i=0;
            for ( ; s.ParentId != 0; s = All.Find(CMS.StructureColumns.Id, s.ParentId) )
                i++;

            return i;
        }

        public static CMS.StructureCollection getLevelById(int id, int level)
        {
            CMS.StructureCollection scoll = new StructureCollection();
            // Climbs from id to its ancestor at depth level and returns that ancestor's children
            // by Rank. For node 9 in 1 → 5 → 9, level 0 climbs twice to 1 and returns 1's
            // children, while level 2 returns 9's own children. A level deeper than the node gives
            // an empty collection.
            int maxLevel = StructureHelper.getDepth(id);

            if (level > maxLevel) return scoll;

            int ciklus = maxLevel - level;
            CMS.Structure s = All.Find(CMS.StructureColumns.Id, id);

            while (ciklus-- > 0)
                s = All.Find(CMS.StructureColumns.Id, s.ParentId);

            scoll = All.FindAll(CMS.StructureColumns.ParentId, s.Id);

            scoll.Sort(CMS.StructureColumns.Rank, ListSortDirection.Ascending);            

            return scoll;
        }

        public static void reloadStructure()
        {
            // Replaces both the static field and the cache entry with a fresh full read;
            // Cache.Insert overwrites any entry under the same key.
            all = CMS.DAL.Factories.StructureRepository.Current.GetAll();

            System.Web.HttpContext.Current.Cache.Insert(CacheKey.StructureALL, all);
        }

        public static System.Collections.ArrayList getMenuByName(string name, int current_id)
        {
            return getMenuByName(name, current_id, true);
        }

        public static System.Collections.ArrayList getMenuByName(string name, int current_id, bool getPublicOnly)
        {
            try
            {
                // Looks the name up in the repository, not in the cache; single quotes are doubled
                // so the name stays inside the quoted literal. Any exception, including one from
                // reading the first match, leads to an empty list.
                CMS.StructureCollection scoll = CMS.DAL.Factories.StructureRepository.Current.Search("Name='" + name.Replace("'", "''") + "'", "Id");
                int id = scoll[0].Id;

                return getMenuById(id, current_id, getPublicOnly);
            }
            catch
            {
                return new System.Collections.ArrayList();
            }
        }


        /// <summary>
        /// root će se odredjivati na osnovu jednistevnog parametra
        /// </summary>
        /// <param name="id">id node-a koji će se uzeti za root menija</param>
        /// <returns></returns>
        public static System.Collections.ArrayList getMenuById(int id, int current_id)
        {
            return getMenuById(id, current_id, true);
        }

        public static System.Collections.ArrayList getMenuById(int id, int current_id, bool getPublicOnly)
        {
            return getMenuById(id, current_id, getPublicOnly, false);
            
        }

        public static System.Collections.ArrayList getMenuById(int id, int current_id, bool getPublicOnly, bool showFirstLevel)
        {
            // Only direct, visible children of id become menu entries. With getPublicOnly, nodes
            // that need authentication are dropped too, and the rest are ordered by Rank.
            CMS.StructureCollection scoll = All.FindAll(CMS.StructureColumns.ParentId, id).FindAll(CMS.StructureColumns.Visible, true);

            if (getPublicOnly)
            {
                scoll = scoll.FindAll(CMS.StructureColumns.NeedsAuthentication, false);
            }

            scoll.Sort(CMS.StructureColumns.Rank, ListSortDirection.Ascending);

            return convertToMyArrayList(scoll, current_id, showFirstLevel);
        }

        /// <param name="Visible">true - returns only structure nodes that are set Visible, false returns all nodes</param>
        /// <param name="Active">true - returns only structure nodes that are set Active, false - all nodes</param>
        /// <param name="NoRedirection">true - returns only structure nodes that don't have set RedirectionURL, false returns all</param>
        public static CMS.StructureCollection getAll4CurrentWebsite(bool Visible, bool Active, bool NoRedirection)
        {
            StructureCollection scoll = new StructureCollection();
            try
            {
                // The site root is the node named by the StartingCMSStructure setting, found in
                // the repository. Its direct children are then filtered, each flag narrowing the
                // set further, and any failure yields an empty collection.
                int structure_id = CMS.DAL.Factories.StructureRepository.Current.Search("Name='" + Configuration.Settings.StartingCMSStructure.Replace("'", "''") + "'", "Id")[0].Id;
                scoll = All.FindAll(CMS.StructureColumns.ParentId, structure_id);
                if (Visible) scoll = scoll.FindAll(CMS.StructureColumns.Visible, true);
                if (Active) scoll = scoll.FindAll(CMS.StructureColumns.Active, true);
                if (NoRedirection) scoll = scoll.FindAll(CMS.StructureColumns.RedirectToId, 0);                
            }
            catch { }
            return scoll;
        }

        /// <param name="Visible">true - returns only structure nodes that are set Visible, false returns all nodes</param>
        /// <param name="Active">true - returns only structure nodes that are set Active, false - all nodes</param>
        /// <param name="NoRedirection">true - returns only structure nodes that don't have set RedirectionURL, false returns all</param>
        public static CMS.StructureCollection getAll(bool Visible, bool Active, bool NoRedirection)
        {
            StructureCollection scoll = new StructureCollection ();
            try
            {
                // Same filtering as getAll4CurrentWebsite, but over the top-level nodes with
                // ParentId 0 instead of the configured site root.
                scoll = All.FindAll(CMS.StructureColumns.ParentId, 0);
                if (Visible) scoll = scoll.FindAll(CMS.StructureColumns.Visible, true);
                if (Active) scoll = scoll.FindAll(CMS.StructureColumns.Active, true);
                if (NoRedirection) scoll = scoll.FindAll(CMS.StructureColumns.RedirectToId, 0);                
            }
            catch { }
            return scoll;
        }


        /// <summary>
        /// returns structure with given id
        /// </summary>
        public static CMS.Structure getById(int id)
        {
            try
            {
                // Whatever Find returns for the id is passed back; an exception becomes null.
                return All.Find(CMS.StructureColumns.Id, id);
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        public static CMS.Structure getParentById(int id)
        {
            try
            {
                // An unknown id makes getById return null, and the exception that follows is
                // caught, so the result is null.
                return All.Find(CMS.StructureColumns.Id, getById(id).ParentId);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public static string getTemplatedUrl(int structureId)
        {
            CMS.Structure s = All.Find(CMS.StructureColumns.Id, structureId);

            if (s == null) return "#";

            // Follows redirect links to the final target, and the URL is built from that target's
            // template and id. With node 12 redirecting to node 30 whose template path is
            // "page.aspx", the result is "page.aspx?id=30".
            while (s.RedirectToId != 0)
                s = All.Find(CMS.StructureColumns.Id, s.RedirectToId);

            CMS.Template t = new CMS.Template();
            
            // A TemplateId of 0 or less keeps the default-constructed Template, and its Path is
            // used.
            if (s.TemplateId > 0)
                t = CMS.DAL.Factories.TemplateRepository.Current.GetById(s.TemplateId)[0];

            return t.Path + "?id=" + s.Id.ToString();
        }


        public static System.Collections.ArrayList convertToMyArrayList(CMS.Structure s, int current_id)
        {
            CMS.StructureCollection scoll = new StructureCollection();
            scoll.Add(s);
            return convertToMyArrayList(scoll, current_id);
        }

        public static System.Collections.ArrayList convertToMyArrayList(CMS.StructureCollection scoll, int current_id)
        {
            return convertToMyArrayList(scoll, current_id, false);
        }

        public static System.Collections.ArrayList convertToMyArrayList(CMS.StructureCollection scoll, int current_id, bool showFirstLevel)
        {
            // Builds one myLink per input node, in input order. Templates are read once per call
            // and then looked up by id for each node.
            System.Collections.ArrayList coll = new System.Collections.ArrayList();

            CMS.TemplateCollection TemplateColl = CMS.DAL.Factories.TemplateRepository.Current.GetAll();

            // convert structure collection in myArrayList
            for (int i = 0; i < scoll.Count; i++)
            {
                CMS.Structure s = scoll[i];

                myLink l = new myLink();
                l.Name =  s.Name;
                l.Current = (s.Id == current_id);
                // NodeInPath is set when this node is the current page or one of its ancestors.
                l.NodeInPath = resolveNodeInPath(s.Id, current_id);

                l.NodeId = s.Id;
                l.Id = s.Id.ToString();

                l.ShortName = s.ShortPathPart;
                l.NeedsAuthentication = s.NeedsAuthentication;
                l.HasChildren = (All.FindAll(CMS.StructureColumns.ParentId, s.Id)).Count > 0;

                // The file comes from the node's own template even when it redirects, so a
                // redirecting node links to its target's id under its own template.
                if (s.TemplateId != 0)
                    l.Filename = TemplateColl.Find(TemplateColumns.Id, s.TemplateId).Path;
                else
                    l.Filename = "missing.aspx";

                if (s.LinkTarget != "")
                    l.Target = s.LinkTarget;

                //redirection
                try
                {
                    // Any exception in this block, such as a redirect to a missing node, leaves
                    // UrlNoRewrite unset, and the node is still added.
                    if (s.RedirectToId == 0)
                    {
                        l.UrlNoRewrite = l.Filename + "?id=" + s.Id.ToString();
                    }
                    else
                    {
                        
                        CMS.Structure redir = All.Find(CMS.StructureColumns.Id, s.RedirectToId);
                        l.UrlNoRewrite = l.Filename + "?id=" + redir.Id.ToString();

                        // For a redirecting node, the target's id decides Current, replacing the
                        // comparison made earlier.
                        l.Current = (redir.Id == current_id);
                    }
                }
                catch { };

                // This step runs after the redirect step, so an external URL overrides both the
                // link and the target.
                if (s.ExternalURL != "")
                {
                    l.UrlNoRewrite = s.ExternalURL;
                    l.Target = s.LinkTarget;
                }

                // With rewriting on, Url is the pretty path of the node or of its redirect target,
                // and external URLs pass through. Otherwise Url equals UrlNoRewrite.
                if (Configuration.Settings.UrlRewriting)
                {
                    if (s.ExternalURL == "")
                    {
                        if (s.RedirectToId == 0)
                            l.Url = getPrettyPath(s, showFirstLevel);
                        else
                            l.Url = getPrettyPath(s.RedirectToId, showFirstLevel);
                    }
                    else
                        l.Url = s.ExternalURL;
                }
                else
                    l.Url = l.UrlNoRewrite;


                coll.Add(l);
            }
            return coll;

        }

        private static bool resolveNodeInPath(int nodeId, int current_id)
        {
            // Walks from current_id up through its parents and reports whether nodeId is met on
            // the way. In 1 → 5 → 9 with current page 9, nodes 9, 5 and 1 all count as in path; a
            // missing node ends the walk with false.
            do
            {
                if (current_id == nodeId) return true;
                try
                {
                    current_id = (All.Find(CMS.StructureColumns.Id, current_id)).ParentId;
                }
                catch
                {
                    current_id = 0;
                }
            } while (current_id != 0);

            return false;
        }

        public static void fillDropDown(ref System.Web.UI.WebControls.DropDownList ddl)
        {
            ddl.Items.Clear();
            // A blank first item with value "0" stands for no selection.
            ddl.Items.Add(new System.Web.UI.WebControls.ListItem("", "0"));
            // Reads the repository directly instead of the cached All, and sorts by Rank once
            // before children are picked out of it.
            tmpSColl = CMS.DAL.Factories.StructureRepository.Current.GetAll();
            tmpSColl.Sort(StructureColumns.Rank, ListSortDirection.Ascending);
            StructureCollection scoll = tmpSColl.FindAll(StructureColumns.ParentId, 0);
            addRecursive(scoll, 0, ref ddl);
        }

        private static void addRecursive(CMS.StructureCollection coll, int i, ref System.Web.UI.WebControls.DropDownList ddl)
        {
            string s = "----------------------------------------------------------------";

            if (i > 0)
                s = s.Substring(0, i);
            else s = "";

            for (int j = 0; j < coll.Count; j++)
            {
                // Depth is taken from the cached structure, and only nodes at depth 0 or 1 are
                // listed. The list therefore shows top-level nodes and their children, and deeper
                // nodes are left out together with their subtrees.
                if (StructureHelper.getDepth(coll[j].Id) < 2)
                {
                    ddl.Items.Add(new System.Web.UI.WebControls.ListItem(s + " " + CMS.Util.Prepare.ForUI(coll[j].Name), coll[j].Id.ToString()));
                    StructureCollection scoll = tmpSColl.FindAll(CMS.StructureColumns.ParentId, coll[j].Id);
                    addRecursive(scoll, i + 1, ref ddl);
                }
            }
        }
        
        public static string clearString(string s)
        {
            // Lowercasing comes first, so only lowercase letters need mapping. For "O nama /
            // Kontakt": lowercased, the slash is removed leaving two spaces, the spaces give
            // "o_nama__kontakt", and the double underscore then becomes "o_nama_kontakt".
            return s.ToLower().Replace("/","").Replace(" ", "_").Replace("__", "_").Replace('š', 's').Replace('đ', 'd').Replace('č', 'c').Replace('ć', 'c').Replace('ž', 'z').Replace("\"", "-").Replace("'", "-");
        }

        public static string getPrettyPath(int structureId, bool showFirstLevelNode)
        {
            Structure s = All.Find(StructureColumns.Id, structureId);

            if (s == null) return "#";
            else return getPrettyPath(s, showFirstLevelNode);                
        }

        public static string getPrettyPath(Structure s, bool showFirstLevelNode)
        {
            // Segments are prepended while climbing, each taken from ShortPathPart or, when that
            // is empty, from Name, and the path keeps a trailing slash. For Home → O nama →
            // Kontakt it builds "home/o_nama/kontakt/".
            string pom = "/";
            string tmp = s.ShortPathPart == "" ? s.Name : s.ShortPathPart;

            pom = clearString(tmp) + pom;

            while (s.ParentId != 0)
            {
                s = All.Find(StructureColumns.Id, s.ParentId);
                tmp = s.ShortPathPart == "" ? s.Name : s.ShortPathPart;
                pom = clearString(tmp) + "/" + pom;
            }

            //uklanjanje prvog čvora, u ovom slučaju "Home"
            if (!showFirstLevelNode)
                pom = pom.Substring(pom.IndexOf("/") + 1);

            // After the first segment is dropped, the example becomes "o_nama/kontakt/", and a
            // leading slash then gives "/o_nama/kontakt/". A top-level node alone ends as "/".
            if (!pom.StartsWith(@"/"))
                pom = "/" + pom;

            return pom;
        }

        /// <summary>
        /// vraća kolekciju svih strukture sa datim nazivom + sve potomke
        /// </summary>
        /// <param name="structureName">naziv glavnog čvora</param>
        /// <returns>structureCollection</returns>
        public static StructureCollection getNodeAndChildren(string structureName)
        {
            CMS.Structure s = All.Find(StructureColumns.Name, structureName);

            if (s == null)
                return new StructureCollection();
            else
                return getNodeAndChildren(s.Id);
        }

        /// <summary>
        /// vraća kolekciju svih strukture sa datim id + sve potomke
        /// </summary>
        /// <param name="structureId">id glavnog čvora</param>
        /// <returns>structureCollection</returns>
        public static StructureCollection getNodeAndChildren(int structureId)
        {
            CMS.Structure s = All.Find(StructureColumns.Id, structureId);

            if (s != null)
            {
                //Traže se djeca dobijenog čvora

                //dodaje se i sam čvor
                CMS.StructureCollection pom = getChildren(structureId);
                // The node itself is added after its descendants, and the Rank sort then sets the
                // final order.
                pom.Add(s);

                pom.Sort(StructureColumns.Rank, ListSortDirection.Ascending);
                return pom;
            }

            return new StructureCollection();
        }

        public static StructureCollection getChildren(string structureName)
        {
            CMS.Structure s = All.Find(StructureColumns.Name, structureName);
            if (s == null)
                return new StructureCollection();
            else
                return getChildren(s.Id);
        }
        /// <summary>
        /// vraća direktna i indirektna djeca datog čvora kao StructureCollection
        /// </summary>
        /// <param name="structureId">strukture id čvora čija se sadrzajnicka kolekcija traži</param>
        /// <returns></returns>
        public static StructureCollection getChildren(int structureId)
        {
            StructureCollection scoll = new StructureCollection();
            scoll = All.FindAll(CMS.StructureColumns.ParentId, structureId);
            // The bound is fixed before the loop, so entries appended by addChildren are not
            // expanded a second time; addChildren already recurses through them.
            int ubacenih = scoll.Count;

            for (int i = 0; i < ubacenih; i++)
            {
                addChildren(ref scoll, scoll[i].Id);
            }
            return scoll;
        }

        /// <summary>
        /// dodaje direktne i indirektne potomke structureId-a u kolekciju
        /// </summary>
        private static void addChildren(ref StructureCollection coll, int structureId)
        {
            // Depth-first: each child is appended, and its own subtree is appended right after it.
            StructureCollection pom = All.FindAll(StructureColumns.ParentId, structureId);
            for (int i = 0; i < pom.Count; i++)
            {
                coll.Add(pom[i]);
                addChildren(ref coll, pom[i].Id);
            }
        }

        /// <summary>
        /// binds Telerik RadTreeView with structure
        /// </summary>
        /// <param name="rtv">RadTreevView to bind</param>
        public static void Bind(ref Telerik.WebControls.RadTreeView rtv)
        {
            Bind(ref rtv, true);
        }

        /// <summary>
        /// binds Telerik RadTreeView with structure
        /// </summary>
        /// <param name="rtv">RadTreevView to bind</param>
        /// <param name="byCurrentUser">if true nodes under current user's start node will be shown</param>
        public static void Bind(ref Telerik.WebControls.RadTreeView rtv, bool byCurrentUser)
        {
            // A copy of the shared cached collection, so sorting it leaves the cache as it is. The
            // nodes themselves are shared, so ForUI goes to the bound rows, not to their names.
            CMS.StructureCollection scoll = new StructureCollection();
            foreach (CMS.Structure s in All)
                scoll.Add(s);

            CMS.Structure root = new Structure();

            // With a non-zero starting node for the current user, only that node and its
            // descendants are bound. Otherwise the whole structure is bound, with root left as an
            // empty Structure.
            if (byCurrentUser)
            {
                root = All.Find(StructureColumns.Id, UsersHelper.getCurrentUserStartingNode());

                if (root == null) root = new Structure();

                if (root.Id != 0)
                {
                    //ako je poçetni čvor od korisnika drugacije različit od 0 hoce se vratiti samo čvor i njegova djeca
                    scoll = new StructureCollection();
                    scoll.Add(root);
                    addChildren(ref scoll, root.Id);
                }
            }

            scoll.Sort(CMS.StructureColumns.Rank, ListSortDirection.Ascending);

            // The chosen root's parent id is passed to the converter along with the nodes.
            System.Data.DataTable dt = CMS.Util.DataTableHelper.Convert(scoll, root.ParentId);
            foreach (System.Data.DataRow row in dt.Rows)
                row[CMS.Util.DataTableHelper.CONST_TEXT] = CMS.Util.Prepare.ForUI(row[CMS.Util.DataTableHelper.CONST_TEXT].ToString());

            rtv.DataSource = dt;
            rtv.DataFieldID = CMS.Util.DataTableHelper.CONST_ID;
            rtv.DataFieldParentID = CMS.Util.DataTableHelper.CONST_PARENT_ID;
            rtv.DataTextField = CMS.Util.DataTableHelper.CONST_TEXT;
            rtv.DataValueField = CMS.Util.DataTableHelper.CONST_VALUE;
            rtv.DataBind();

            CMS.Structure s2;
            // Each bound tree node is matched back to its structure by id to set its tooltip, icon
            // and drag-and-drop.
            foreach (Telerik.WebControls.RadTreeNode rtn in rtv.GetAllNodes())
            {
                s2 = scoll.Find(StructureColumns.Id, int.Parse(rtn.Value));
                rtn.ToolTip = "id: " + s2.Id.ToString();
                rtn.Image = setIcon(s2);
                rtn.DragEnabled = true;
                rtn.DropEnabled = true;
            }

            rtv.DragAndDrop = true;

        }

        private static string setIcon(Structure s)
        {
            string icon = "";
            // Later checks override earlier ones. Precedence runs redirect plus authentication,
            // then authentication, then redirect, then the active-and-visible test; an inactive,
            // redirecting, public node gets the redirect icon.
            if (s.Active && s.Visible)
                icon = "page_blue_text.gif";
            else icon = "page_white_text.gif";

            if (s.RedirectToId != 0)
                icon = "page_white_redirect.gif";

            if (s.NeedsAuthentication)
                icon = "page_blue_text_protected.gif";

            if (s.RedirectToId != 0 && s.NeedsAuthentication)
                icon = "page_blue_redirect_protect.gif";

            return icon;
        }

        public static void BindForLoadOnDemand(ref Telerik.WebControls.RadTreeView rtv)
        {
            BindForLoadOnDemand(ref rtv, true);
        }

        public static void BindForLoadOnDemand(ref Telerik.WebControls.RadTreeView rtv, bool byCurrentUser)
        {
            // Binds only one level: the top-level nodes, or the current user's starting node when
            // byCurrentUser is set and that node exists.
            CMS.StructureCollection scoll = All.FindAll(CMS.StructureColumns.ParentId, 0);

            if (byCurrentUser)
            {
                scoll = All.FindAll(CMS.StructureColumns.Id, UsersHelper.getCurrentUserStartingNode());

                //ako je scoll.Count = 0 prekida se izvršavanje => greška
                if (scoll.Count == 0) scoll = All.FindAll(CMS.StructureColumns.ParentId, 0);
            }

            scoll.Sort(CMS.StructureColumns.Rank, ListSortDirection.Ascending);

            rtv.Nodes.Clear();
            for (int i = 0; i < scoll.Count; i++)
            {
                CMS.Structure s = scoll[i];

                Telerik.WebControls.RadTreeNode rtn = new Telerik.WebControls.RadTreeNode();
                rtn.Text = s.Name;
                rtn.Value = s.Id.ToString();

                rtn.Image = setIcon(s);

                // Nodes with children get the server callback expand mode, so expandNode fills
                // them in when they are opened.
                if (All.FindAll(CMS.StructureColumns.ParentId, s.Id).Count > 0)
                {
                    rtn.ExpandMode = Telerik.WebControls.ExpandMode.ServerSideCallBack;
                }

                rtv.Nodes.Add(rtn);
            }
        }

        /// <param name="selNode">odabrani cvor</param>
        /// <param name="visibleNodes">cvorovi prikazani u stablu</param>
        /// <param name="Expanded">koji su cvorovi po defaultu prikazani otvoreni (expanded)</param>
        public static void BindForLoadOnDemand(ref Telerik.WebControls.RadTreeView rtv, bool byCurrentUser, string selNode, string visibleNodes, string Expanded)
        {
            //ako nema infromacija => stablo ima samo prvi nivo
            if ((visibleNodes == "") || (Expanded == ""))
            {
                BindForLoadOnDemand(ref rtv, byCurrentUser);
                return;
            }


            // Both strings are comma lists matched by position, with 0/1 flags turned into bool
            // text. For visibleNodes "1,5,9," and Expanded "1,0,0," the table becomes {1: true, 5:
            // false, 9: false}, and a repeated id keeps its last flag. Expanded needs at least as
            // many entries as visibleNodes.
            string[] testExp = Expanded.Replace("0", "false").Replace("1", "true").TrimEnd(',').Split(',');
            string[] testVis = visibleNodes.TrimEnd(',').Split(',');


            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            for (int i = 0; i < testVis.Length; i++)
            {
                if (ht.ContainsKey(int.Parse(testVis[i])))
                {
                    ht[int.Parse(testVis[i])] = bool.Parse(testExp[i]);
                }
                else
                {
                    ht.Add(int.Parse(testVis[i]), bool.Parse(testExp[i]));
                }

            }

            CMS.StructureCollection scoll = new StructureCollection();

            for (int i = 0; i < testVis.Length; i++)
            {
                // Only the listed nodes are bound, in the order given.
                scoll.Add(All.Find(CMS.StructureColumns.Id, int.Parse(testVis[i])));
            }

            rtv.Nodes.Clear();

            rtv.DataSource = CMS.Util.DataTableHelper.Convert(scoll);
            rtv.DataFieldID = CMS.Util.DataTableHelper.CONST_ID;
            rtv.DataFieldParentID = CMS.Util.DataTableHelper.CONST_PARENT_ID;
            rtv.DataTextField = CMS.Util.DataTableHelper.CONST_TEXT;
            rtv.DataValueField = CMS.Util.DataTableHelper.CONST_VALUE;
            rtv.DataBind();

            Structure s;
            foreach (Telerik.WebControls.RadTreeNode rtn in rtv.GetAllNodes())
            {
                s = scoll.Find(StructureColumns.Id, int.Parse(rtn.Value));
                rtn.Image = setIcon(s);

                // Expanded nodes open at once, and collapsed ones with children get callback
                // loading. The node whose value equals selNode is selected.
                if ((bool)ht[s.Id])
                    rtn.Expanded = true;
                else
                    if (All.FindAll(CMS.StructureColumns.ParentId, s.Id).Count > 0)
                    {
                        rtn.ExpandMode = Telerik.WebControls.ExpandMode.ServerSideCallBack;
                    }
                if (rtn.Value == selNode)
                {
                    rtn.Selected = true;
                }
            }
        }

        public static void expandNode(ref Telerik.WebControls.RadTreeNodeEventArgs e)
        {
            int parentId;
            // A value that is not a number adds no children.
            if (!int.TryParse(e.NodeClicked.Value, out parentId)) return;

            // Children come from the repository ordered by Rank, while the has-children test below
            // uses the cached structure.
            CMS.StructureCollection scoll = CMS.DAL.Factories.StructureRepository.Current.Search("ParentId=" + parentId.ToString(), "Rank");
            for (int i = 0; i < scoll.Count; i++)
            {
                CMS.Structure s = scoll[i];
                Telerik.WebControls.RadTreeNode rtnChild = new Telerik.WebControls.RadTreeNode();
                rtnChild.Text = s.Name;
                rtnChild.Value = s.Id.ToString();
                rtnChild.Image = setIcon(s);
                // Redirecting nodes are marked as not client nodes.
                if (s.RedirectToId != 0) rtnChild.IsClientNode = false;
                
                if (All.FindAll(CMS.StructureColumns.ParentId, s.Id).Count > 0)
                    rtnChild.ExpandMode = Telerik.WebControls.ExpandMode.ServerSideCallBack;

                e.NodeClicked.Nodes.Add(rtnChild);
            }


        }
    }
}
