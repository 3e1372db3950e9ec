/*
 * Loads CMS menu entries from the repository in Rank order and keeps only those linked to the
 * current user's role, either at top level (null ParentId) or beneath a given parent. Bind instead
 * fills a RadTreeView with every menu entry regardless of role. It goes through a DataTable whose
 * Id and ParentId columns form the hierarchy, then replaces node text with Titles.getTitle output
 * and disables dragging.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using CMS.DAL.Factories;
using Telerik.WebControls;
using System.ComponentModel;

namespace CMS.Util
{
    public class CMSMenuHelper
    {
        public static CMSMenuCollection getMenu()
        {   //No Parent
            return filterByCurrentUser (CMSMenuRepository.Current.Search("ParentId IS NULL", "Rank"));
        }

        public static CMSMenuCollection filterByCurrentUser(CMSMenuCollection mcoll){
            
            // An entry is kept when at least one menu-role row for the current role references its
            // Id, so a role with no such rows yields an empty collection.
            CMSMenuRolesCollection mrColl = CMSMenuRolesRepository.Current.GetByRoleId(UsersHelper.getCurrentUserRole());
            CMSMenuCollection filtriranaMaticna = new CMSMenuCollection();
            
            foreach (CMSMenu mi in mcoll) {
                if (mrColl.FindAll(CMSMenuRolesColumns.CMSMenuId, mi.Id).Count > 0)
                    filtriranaMaticna.Add(mi);
            }
            
            return filtriranaMaticna;
        }
        
        public static CMSMenuCollection getMenu(int ParentId)
        {   
            var filtriranSubmenu = filterByCurrentUser(
                                        CMSMenuRepository.Current.Search(   "ParentId=" + ParentId
                                                                            , "Rank"
                                                                        )
                                        );

            return filtriranSubmenu;
        }

        public static void Bind(ref RadTreeView rtv)
        {
            CMSMenuCollection col = CMSMenuRepository.Current.GetAll();
            col.Sort(CMSMenuColumns.Rank, ListSortDirection.Ascending);
            rtv.DataSource = DataTableHelper.Convert(col);
            rtv.DataFieldID = CMSMenuColumns.Id.ToString();
            rtv.DataFieldParentID = CMSMenuColumns.ParentId.ToString();
            rtv.DataTextField = "Text";
            rtv.DataValueField = "Value";
            rtv.DataBind();
            foreach (RadTreeNode rtn in rtv.GetAllNodes())
            {
                rtn.Image = "application_form.gif";
                rtn.DragEnabled = false;
                rtn.DropEnabled = false;
                rtn.Text = Titles.getTitle(rtn.Text);
            }
            rtv.DragAndDrop = false;
        }
    }
}
