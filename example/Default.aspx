<%@ Page Language="C#" %>
<%@ Register Assembly="CMS.Util" Namespace="CMS.Util" TagPrefix="cms" %>
<%@ Register Assembly="Stubs" Namespace="Telerik.WebControls" TagPrefix="rad" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        Heading.Text = CMS.Util.TitlesWeb.getTitle("Welcome");
        Menu.DataSource = CMS.Util.StructureHelper.getMenuById(1, 2);
        Menu.DataBind();
        Container.Content = "<p>This text is the container's content.</p>";
        Container.addCMSModule("~/Module.ascx", "Title=Latest news;Count=3");
        CMS.Util.StructureHelper.Bind(ref Tree, false);
    }
</script>
<html>
<body>
    <form runat="server">
        <h1><asp:Literal ID="Heading" runat="server" /></h1>
        <asp:Repeater ID="Menu" runat="server">
            <ItemTemplate><a href="<%# Eval("Url") %>" target="<%# Eval("Target") %>"><%# Eval("Name") %></a> </ItemTemplate>
        </asp:Repeater>
        <cms:CMSContainer ID="Container" runat="server" />
        <rad:RadTreeView ID="Tree" runat="server" />
    </form>
</body>
</html>
