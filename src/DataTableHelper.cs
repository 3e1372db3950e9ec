/*
 * Turns menu and structure collections into DataTables with Id, ParentId, Text and Value columns
 * for hierarchical binding. Text holds the item name and Value repeats the Id. A null ParentId
 * marks a root row.
 */
using System;
using System.Data;

namespace CMS.Util
{
    public class DataTableHelper
    {
        public const string CONST_ID = "Id";
        public const string CONST_PARENT_ID = "ParentId";
        public const string CONST_TEXT = "Text";
        public const string CONST_VALUE = "Value";

        public static DataTable Convert(CMSMenuCollection coll)
        {
            DataTable dt = new DataTable("CMS_Menu");
            dt.Columns.Add("Id");
            dt.Columns.Add("ParentId");
            dt.Columns.Add("Text");
            dt.Columns.Add("Value");

            for (int i = 0; i < coll.Count; i++)
            {
                // A ParentId of 0 is treated as having no parent and is stored as null, so the row
                // becomes a root.
                if (coll[i].ParentId != 0)
                    dt.Rows.Add(new object[] { coll[i].Id, coll[i].ParentId, coll[i].Name, coll[i].Id });
                else
                    dt.Rows.Add(new object[] { coll[i].Id, null, coll[i].Name, coll[i].Id });
            }

            return dt;
        }
        
        public static DataTable Convert(StructureCollection coll)
        {
            return Convert(coll, 0);
        }

        public static DataTable Convert(StructureCollection coll, int parentNodeId)
        {
            DataTable dt = new DataTable("Structure");
            dt.Columns.Add("Id");
            dt.Columns.Add("ParentId");
            dt.Columns.Add("Text");
            dt.Columns.Add("Value");

            for (int i = 0; i < coll.Count; i++)
            {
                // Items whose parent equals parentNodeId become roots, which lets a tree start
                // below the real top; for example, with parentNodeId 7 every child of 7 gets a
                // null ParentId.
                if (coll[i].ParentId == parentNodeId)
                    dt.Rows.Add(new object[] { coll[i].Id, null, coll[i].Name, coll[i].Id });
                else
                    dt.Rows.Add(new object[] { coll[i].Id, coll[i].ParentId, coll[i].Name, coll[i].Id });
            }

            return dt;
        }
    }
}
