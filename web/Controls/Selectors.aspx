<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" EnableEventValidation="false" ValidateRequest="false" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<%@ Import Namespace="Belbeto.Portal.UI.Controls" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="light" %>
<script runat="server">
    // Trees, drop-downs and selectors of 016 over the organisation and expense rows: the unit tree (ZTreeView, a click
    // shows the unit and its code), a unit drop-down tree (DropDownSelector, posts its choice back), the expense
    // categories (DropCheckBoxList), a
    // user selector answered by ~/Sys/Handler/JsonSelectorHandler.ashx (LightObjectSelector), a reference button
    // (LightObjectRefBtn) and the expense items loaded page by page through ~/Sys/Handler/ContentGridHandler.ashx
    // (ContentGrid, BindMethod ExpenseItems below). The selector and the reference button post their choice as XML.
    static DataTable Query(string sql)
    {
        SqlDialectBase db = SqlDialectFactory.DBDialectInstance;
        return db.ExecuteDataSet(db.GetSqlStringCommand(sql)).Tables[0];
    }

    [System.Web.Services.WebMethod]
    public static object ExpenseItems(int pageIndex, int pageSize, string otherParam)
    {
        DataTable items = Query("SELECT i.ItemText, i.Amount, e.Title FROM XFormExpenseItem i JOIN XFormExpense e ON e.ExpenseId=i.ExpenseId ORDER BY i.ItemId");
        List<Dictionary<string, object>> datas = new List<Dictionary<string, object>>();
        for (int i = pageIndex * pageSize; i < items.Rows.Count && i < (pageIndex + 1) * pageSize; i++)
            datas.Add(new Dictionary<string, object> { { "ItemText", items.Rows[i]["ItemText"] }, { "Amount", items.Rows[i]["Amount"] }, { "Title", items.Rows[i]["Title"] } });
        return new { count = items.Rows.Count, datas = datas };
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack) return;
        DataTable units = Query("SELECT ORGUNITID, ORGUNITNAME, ORGUNITCODE, PARENTID FROM ORGANIZATIONOFFICIAL ORDER BY SORT");
        treeUnits.SetDataSource(units);
        List<object> nodes = new List<object>();
        foreach (DataRow row in units.Rows) nodes.Add(new { id = row["ORGUNITID"], name = row["ORGUNITNAME"], pId = row["PARENTID"] });
        ddsUnit.DataSource = nodes;
        dclCategory.BindList(Query("SELECT CategoryCode, CategoryName FROM XFormCategory WHERE Flag=1"), "CategoryCode", "CategoryName");
    }

    protected void ddsUnit_SelectedIndexChanged(object sender, EventArgs e)
    {
        chosen.Text = HttpUtility.HtmlEncode("单位：" + string.Join(",", ddsUnit.Values.ToArray()) + " " + string.Join(",", ddsUnit.Texts.ToArray()));
    }

    protected void selUser_Click(object sender, EventArgs e)
    {
        chosen.Text = HttpUtility.HtmlEncode("用户：" + selUser.Value);
    }

    protected void btnCategories_Click(object sender, EventArgs e)
    {
        chosen.Text = HttpUtility.HtmlEncode("类别：" + string.Join(",", dclCategory.SelectValues.ToArray()));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>树与选择控件</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm" runat="server" />
        <p id="chosen"><asp:Literal ID="chosen" runat="server" /></p>
        <script>function unitClick(event, treeId, node) { $('#chosen').text('单位：' + node.name + ' ' + node.ExAttrs.ORGUNITCODE); }</script>
        <light:ZTreeView ID="treeUnits" runat="server" SelfIdColumn="ORGUNITID" ParentIdColumn="PARENTID" NameColumn="ORGUNITNAME" ExAttrs="ORGUNITCODE" OnClientClick="unitClick" />
        <light:DropDownSelector ID="ddsUnit" runat="server" Title="单位" Width="200px" OnSelectedIndexChanged="ddsUnit_SelectedIndexChanged" />
        <light:DropCheckBoxList ID="dclCategory" runat="server" TitleName="类别" />
        <asp:Button ID="btnCategories" runat="server" Text="按类别" OnClick="btnCategories_Click" />
        <light:LightObjectSelector ID="selUser" runat="server" SourceMode="SelectorHandler" HandlerFlag="User" Writeable="true" ShowAttrs="name,dept" ResultAttr="id" OnClick="selUser_Click" />
        <asp:TextBox ID="txtDict" runat="server" />
        <light:LightObjectRefBtn ID="refCategory" runat="server" DictCode="XFormCategory" ControlsAndFields="txtDict;CategoryName" />
        <light:ContentGrid ID="cgItems" runat="server" PageSize="1" BindMethod="~/Controls/Selectors.aspx/ExpenseItems" />
    </form>
</body>
</html>
