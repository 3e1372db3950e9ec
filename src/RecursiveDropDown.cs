/*
 * Fills a DropDownList with a tree flattened depth-first, each item prefixed with one dash per
 * nesting level and valued with its id. Structures are first copied into MyTriplet records holding
 * name, id and parent id. The top level is picked by parent id, and addRecursive then adds each
 * item followed at once by its descendants, searching the full list for children at every step.
 */
using System.Collections;
using System.Web.UI.WebControls;

namespace CMS.Util
{
    public class RecursiveDropDown
    {
        public RecursiveDropDown()
        {
        }

        public static void Create(StructureCollection SColl, ref DropDownList ddl)
        {
            ArrayList _coll = new ArrayList();

            foreach (Structure s in SColl)
                _coll.Add(new MyTriplet(s.Name, s.Id, s.ParentId));

            Create(_coll, ref ddl, 0);
        }

        public static void Create(ArrayList MyTripletList, ref DropDownList ddl,int root)
        {
            ddl.Items.Clear();
            
            // _coll keeps the full list for child lookups, while the parameter is reused to hold
            // the top level only.
            ArrayList _coll = MyTripletList;

            MyTripletList = findByParentId(_coll, root);

            addRecursive(MyTripletList, ref _coll, ref ddl,0);
        }

        private static void addRecursive(ArrayList MyTripletList, ref ArrayList svi, ref DropDownList ddl, int step)
        {
            // The indent is the first step characters of this string. For step 2 an item reads "--
            // Name", and top-level items get just a leading space.
            string t = "------------------------------------------";

            if (step > 0)
                t = t.Substring(0, step);
            else t = "";

            for (int i = 0; i < MyTripletList.Count; i++)
            {
                MyTriplet tripObject = MyTripletList[i] as MyTriplet;

                ddl.Items.Add(new ListItem(t + " " + Prepare.ForUI(tripObject.Value), tripObject.Id.ToString()));

                // Recursing right after adding the item puts its subtree directly beneath it; the
                // full list svi is searched again for each item's children.
                addRecursive(findByParentId(svi, tripObject.Id), ref svi, ref ddl, step + 1);
            }
        }

        private static ArrayList findByParentId(ArrayList list, int ParentId)
        {
            // Matches are collected in list order, so siblings keep the order of the input list.
            ArrayList pom = new ArrayList();
            for (int i = 0; i < list.Count; i++)
            {
                MyTriplet tripObject = list[i] as MyTriplet;
                if (tripObject.ParentId == ParentId)
                {
                    pom.Add(tripObject);
                }
            }
            return pom;
        }
    }

    /// <summary>
    /// Holder for a display value, an id and a parent id, set through the constructor.
    /// </summary>
    public class MyTriplet
    {
        private string _value;

        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        private int _id;

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }
        private int _parent_id;

        public int ParentId
        {
            get { return _parent_id; }
            set { _parent_id = value; }
        }
        public MyTriplet(string Value, int Id, int ParentId)
        {
            _value = Value;
            _id = Id;
            _parent_id = ParentId;
        }
    }
}
