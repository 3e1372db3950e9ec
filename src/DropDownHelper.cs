/*
 * Binds DropDownList controls to collections and selects their items by text or value. Every fill
 * overload ends in one of two binding methods that set the data source and field names and call
 * DataBind. The overloads taking a flag then optionally add a placeholder item at the top. The
 * collection overloads without field names bind the Id and Name properties.
 */
using System.Collections;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace CMS.Util
{
    public class DropDownHelper
    {
        public DropDownHelper()
        {
        }

        public static void insertEmptyItem(ref DropDownList ddl)
        {
            // Runs after DataBind in every caller here, so the placeholder lands at index 0 ahead
            // of the bound items and each bound item's index shifts up by one.
            ddl.Items.Insert(0, new ListItem("-", "0"));
        }

        public static void fillDropDownList(ref DropDownList ddl, CollectionBase arr, bool insertEmptyItem_)
        {
            fillDropDownList(ref ddl, arr, "Id", "Name");
            if (insertEmptyItem_) insertEmptyItem(ref ddl);
        }

        public static void fillDropDownList(ref DropDownList ddl, CollectionBase arr)
        {
            fillDropDownList(ref ddl, arr, "Id", "Name");
        }

        public static void fillDropDownList(ref DropDownList ddl, ArrayList arr, string ValueField, string TextField, bool insertEmptyItem_)
        {
            fillDropDownList(ref ddl, arr, ValueField, TextField);
            if (insertEmptyItem_) insertEmptyItem(ref ddl);
        }

        public static void fillDropDownList(ref DropDownList ddl, ArrayList arr, string ValueField, string TextField)
        {
            ddl.DataSource = arr;
            ddl.DataTextField = TextField;
            ddl.DataValueField = ValueField;
            ddl.DataBind();
        }

        public static void fillDropDownList(ref DropDownList ddl, CollectionBase arr, string ValueField, string TextField, bool insertEmptyItem_)
        {
            fillDropDownList(ref ddl, arr, ValueField, TextField);
            if (insertEmptyItem_) insertEmptyItem(ref ddl);
        }

        public static void fillDropDownList(ref DropDownList ddl, CollectionBase arr, string ValueField, string TextField)
        {
            ddl.DataSource = arr;
            ddl.DataTextField = TextField;
            ddl.DataValueField = ValueField;
            ddl.DataBind();
        }

        public static void SelectByText(ref DropDownList ddl, string text)
        {
            // Clearing first leaves at most one item marked selected once the match is set.
            ddl.SelectedIndex = -1;
            try
            {
                // FindByText returns null when no item has this exact text; the resulting
                // exception is swallowed, so an unknown text leaves no item marked selected.
                ddl.Items.FindByText(text).Selected = true;
            }
            catch { }
        }

        public static void SelectByValue(ref DropDownList ddl, string value)
        {
            ddl.SelectedIndex = -1;
            try
            {
                ddl.Items.FindByValue(value).Selected = true;
            }
            catch { }
        }

        public static void SelectByValue(ref HtmlSelect ddl, string value)
        {
            ddl.SelectedIndex = -1;
            try
            {
                ddl.Items.FindByValue(value).Selected = true;
            }
            catch { }
        }
    }
}
