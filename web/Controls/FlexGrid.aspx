<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" ValidateRequest="false" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<%@ Import Namespace="Belbeto.Portal.UI.Controls" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="light" %>
<script runat="server">
    // FlexGridView (016) over the seeded users: ?fgUsers_HiGroup=ORGUNITNAME shows them grouped by department
    // (the value the group bar posts). Its column XML goes back in a hidden field, so the page takes its form
    // unvalidated.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(fgUsers.GroupColumns)) fgUsers.GridShowMode = FlexGridView.ShowMode.Group;
        if (!IsPostBack) BindUsers();
    }

    public void BindUsers()
    {
        SqlDialectBase db = SqlDialectFactory.DBDialectInstance;
        fgUsers.DataSource = db.ExecuteDataSet(db.GetSqlStringCommand("SELECT u.LOGINID, u.USERNAME, o.ORGUNITNAME, u.LASTMODIFYPWD FROM ORGANIZATIONUSERS u JOIN ORGANIZATIONOFFICIAL o ON o.ORGUNITID=u.ORGANIZATIONID ORDER BY u.SORT")).Tables[0];
        fgUsers.PagingData();
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>分类列表</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm" runat="server" />
        <light:FlexGridView ID="fgUsers" runat="server" UseDefaultDataSource="true" BindGridViewMethod="BindUsers" ShowGroup="true" AllowPaging="true" PageSize="10">
            <Columns>
                <light:LightBoundField DataField="USERNAME" HeaderText="姓名" />
                <light:LightBoundField DataField="ORGUNITNAME" HeaderText="部门" />
                <light:LightDateField DataField="LASTMODIFYPWD" HeaderText="改密" />
            </Columns>
        </light:FlexGridView>
    </form>
</body>
</html>
