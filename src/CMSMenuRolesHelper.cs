/*
 * Returns the roles linked to a menu entry by joining their ids into a comma list such as "2,5"
 * and searching roles with an IN filter ordered by Id; with no links it returns an empty
 * collection without querying.
 */
using System;
using CMS.DAL.Factories;

namespace CMS.Util
{
    public class CMSMenuRolesHelper
    {
        public static RolesCollection getByCMSMenuId(int id)
        {
            RolesCollection rolesC = new RolesCollection();
            
            CMSMenuRolesCollection cmsmrsC = CMSMenuRolesRepository.Current.GetByCMSMenuId(id);
            string rids = "";
            for (int i=0; i<cmsmrsC.Count; i++){
                rids += cmsmrsC[i].RoleId.ToString() + ",";
            }
            rids = rids.TrimEnd(new char[] { ',' });
            if (rids != "")
                rolesC  = RolesRepository.Current.Search(String.Format(" Id IN ({0}) ", rids),"Id");

            return rolesC;
        }
    }
}
