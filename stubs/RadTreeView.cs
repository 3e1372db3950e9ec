// Stand-in for Telerik's RadTreeView (Telerik.WebControls), which no reachable registry serves.
// It holds only the members that CMS.Util calls: a tree bound from a DataTable of id/parent rows,
// rendered as nested lists.
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.WebControls
{
    public enum ExpandMode { ClientSide, ServerSideCallBack }

    public class RadTreeNode
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string ToolTip { get; set; }
        public string Image { get; set; }
        public bool DragEnabled { get; set; }
        public bool DropEnabled { get; set; }
        public ExpandMode ExpandMode { get; set; }
        public bool Expanded { get; set; }
        public bool Selected { get; set; }
        public bool IsClientNode { get; set; }
        public List<RadTreeNode> Nodes { get; } = new List<RadTreeNode>();
    }

    public class RadTreeNodeEventArgs : System.EventArgs
    {
        public RadTreeNode NodeClicked { get; set; }
    }

    public class RadTreeView : WebControl
    {
        public object DataSource { get; set; }
        public string DataFieldID { get; set; }
        public string DataFieldParentID { get; set; }
        public string DataTextField { get; set; }
        public string DataValueField { get; set; }
        public bool DragAndDrop { get; set; }
        public List<RadTreeNode> Nodes { get; } = new List<RadTreeNode>();

        /// <summary>
        /// A row whose parent field is null is a root; every other row goes under the node with
        /// that id.
        /// </summary>
        public override void DataBind()
        {
            Nodes.Clear();
            // This stub accepts only a DataTable and throws InvalidCastException for anything
            // else, while Telerik's RadTreeView also binds other sources such as a DataSet or a
            // list.
            DataTable table = (DataTable)DataSource;
            Dictionary<string, RadTreeNode> byId = new Dictionary<string, RadTreeNode>();
            foreach (DataRow row in table.Rows)
            {
                RadTreeNode node = new RadTreeNode();
                node.Text = row[DataTextField].ToString();
                node.Value = row[DataValueField].ToString();
                byId[row[DataFieldID].ToString()] = node;
            }
            foreach (DataRow row in table.Rows)
            {
                RadTreeNode node = byId[row[DataFieldID].ToString()];
                object parent = row[DataFieldParentID];
                if (parent == null || parent == System.DBNull.Value)
                    Nodes.Add(node);
                else
                    byId[parent.ToString()].Nodes.Add(node);
            }
        }

        /// <summary>Every node, depth first.</summary>
        public List<RadTreeNode> GetAllNodes()
        {
            List<RadTreeNode> all = new List<RadTreeNode>();
            AddAll(Nodes, all);
            return all;
        }

        private static void AddAll(List<RadTreeNode> nodes, List<RadTreeNode> all)
        {
            foreach (RadTreeNode node in nodes)
            {
                all.Add(node);
                AddAll(node.Nodes, all);
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Renders only each node's text and tooltip as nested ul/li; images, expanded and
            // selected state, drag and drop and the client script that Telerik's RadTreeView emits
            // are left out.
            RenderNodes(Nodes, writer);
        }

        private static void RenderNodes(List<RadTreeNode> nodes, HtmlTextWriter writer)
        {
            if (nodes.Count == 0) return;
            writer.Write("<ul>");
            foreach (RadTreeNode node in nodes)
            {
                writer.Write("<li title=\"{0}\">{1}", HttpUtility.HtmlAttributeEncode(node.ToolTip), HttpUtility.HtmlEncode(node.Text));
                RenderNodes(node.Nodes, writer);
                writer.Write("</li>");
            }
            writer.Write("</ul>");
        }
    }
}
