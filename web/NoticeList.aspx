<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // The notices as a grid (?secid=2A..06). The data filters of the page apply to the user: BuildRowFilter adds
    // the row conditions to the query; BasePage hides the grid's columns named by the column filters (PreRender).
    // Without ?secid the page answers its own security object (PORTALPAGES 通知列表).
    public override Guid ObjectId { get { return base.ObjectId == Guid.Empty ? new Guid("2A000000-0000-4000-8000-000000000006") : base.ObjectId; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        string sql = "SELECT NOTICEID, TITLE, CONTENT, CREATEUSERNAME FROM PORTALNOTICE WHERE FLAG<>2" + BuildRowFilter() + " ORDER BY CREATEDATE";
        grid.DataSource = PortalDB.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        grid.DataBind();
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <asp:GridView ID="grid" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:HyperLinkField HeaderText="标题" DataTextField="TITLE" DataNavigateUrlFields="NOTICEID"
                    DataNavigateUrlFormatString="Notice.aspx?secid=2A000000-0000-4000-8000-000000000002&actiontype=3&bizid={0}" />
                <asp:BoundField HeaderText="内容" DataField="CONTENT" />
                <asp:BoundField HeaderText="发布人" DataField="CREATEUSERNAME" />
            </Columns>
        </asp:GridView>
        <a href="Notice.aspx?secid=2A000000-0000-4000-8000-000000000002&actiontype=2">新建</a>
    </form>
</body>
</html>
