<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" EnableEventValidation="false" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<%@ Import Namespace="Belbeto.Portal.UI.Controls" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="light" %>
<script runat="server">
    // The grids of 016 on the seeded rows: gvUsers pages ORGANIZATIONUSERS in SQL (PagingData's own query; a click
    // on a name shows its login, openUser), gvUnits binds the units (sort, check column, export; rebinds through
    // BindUnits), tgUnits shows them as a tree (the grouped grid is FlexGrid.aspx), dgUnits answers its Ajax pager
    // (?dgv=page), and aeItems saves an in-row edit of an expense item (POST edit={rowid,...}).
    static DataTable Query(string sql)
    {
        SqlDialectBase db = SqlDialectFactory.DBDialectInstance;
        return db.ExecuteDataSet(db.GetSqlStringCommand(sql)).Tables[0];
    }

    const string UnitsSql = "SELECT ORGUNITID, ORGUNITNAME, ORGUNITCODE, ORGUNITLEVEL, PARENTID FROM ORGANIZATIONOFFICIAL ORDER BY SORT";

    public override void VerifyRenderingInServerForm(Control control) { }

    protected void Page_Load(object sender, EventArgs e)
    {
        string edit = Request.Form["edit"];
        if (edit != null)
        {
            SqlDialectBase db = SqlDialectFactory.DBDialectInstance;
            db.ExecuteNonQuery(db.GetSqlStringCommand(AjaxEditGridView.BuildUpdateString(edit, "XFormExpenseItem", "ItemId")));
            Response.Write("ok");
            Response.End();
        }
        if (Request.QueryString["dgv"] != null)
        {
            dgUnits.PowerPageIndex = int.Parse(Request.QueryString["dgv"]);
            BindDynamic();
            Response.Write(dgUnits.ShowMoreResult);
            Response.End();
        }
        if (!IsPostBack)
        {
            gvUsers.PagingData();
            BindUnits();
            tgUnits.DataSource = Query(UnitsSql);
            tgUnits.PagingData();
            BindDynamic();
            aeItems.DataSource = Query("SELECT ItemId, ItemText, Amount FROM XFormExpenseItem ORDER BY ItemId");
            aeItems.PagingData();
        }
        else if (Request.Form["showChecked"] != null)
        {
            checkedUnits.Text = string.Join(",", gvUnits.CheckedValue.ToArray());
        }
    }

    public void BindUnits()
    {
        gvUnits.DataSource = Query(UnitsSql);
        gvUnits.PagingData();
    }

    public void BindDynamic()
    {
        dgUnits.DataSource = Query(UnitsSql);
        dgUnits.PageIndex = dgUnits.PowerPageIndex;
        dgUnits.PagingData();
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>列表控件</title>
    <script>function openUser(loginId) { $('#openedUser').text(loginId); }</script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm" runat="server" />
        <h3>用户（SQL 分页）</h3>
        <light:LightPowerGridView ID="gvUsers" runat="server" AllowPaging="true" PageSize="2" AllowSorting="true"
            TableNames="ORGANIZATIONUSERS" ColumnNames="LOGINID, USERNAME, SORT" OrderColumn="SORT">
            <Columns>
                <light:LightBoundField DataField="LOGINID" HeaderText="登录名" SortExpression="LOGINID" />
                <light:LightBoundField DataField="USERNAME" HeaderText="姓名" EditItemClick="openUser" DataParamFields="LOGINID" />
            </Columns>
        </light:LightPowerGridView>
        打开的用户：<span id="openedUser"></span>

        <h3>单位（排序、勾选、导出）</h3>
        <light:LightPowerGridView ID="gvUnits" runat="server" UseDefaultDataSource="true" BindGridViewMethod="BindUnits"
            AllowPaging="true" PageSize="10" AllowSorting="true" ShowExport="true" DataKeyNames="ORGUNITID" ExportFileName="units">
            <Columns>
                <light:LightCheckField HeaderText="全选" />
                <light:LightBoundField DataField="ORGUNITCODE" HeaderText="编码" SortExpression="ORGUNITCODE" />
                <light:LightBoundField DataField="ORGUNITNAME" HeaderText="名称" MaxLength="10" />
            </Columns>
        </light:LightPowerGridView>
        <asp:Button ID="showChecked" runat="server" Text="选中的单位" /> <asp:Label ID="checkedUnits" runat="server" />

        <h3>单位树</h3>
        <light:TreeGridView ID="tgUnits" runat="server" UseDefaultDataSource="true" ParentIdColumn="PARENTID" SelfIdColumn="ORGUNITID" AllowPaging="false">
            <Columns>
                <light:LightTreeField HeaderText="序号" />
                <light:LightBoundField DataField="ORGUNITNAME" HeaderText="名称" />
            </Columns>
        </light:TreeGridView>

        <h3>单位（Ajax 分页）</h3>
        <light:DynamicGridView ID="dgUnits" runat="server" UseDefaultDataSource="true" UseAjaxMode="true" PageSize="2" AllowPaging="true" BindGridViewMethod="BindDynamic">
            <Columns>
                <light:LightBoundField DataField="ORGUNITNAME" HeaderText="名称" />
            </Columns>
        </light:DynamicGridView>

        <h3>报销明细（行内编辑）</h3>
        <light:AjaxEditGridView ID="aeItems" runat="server" UseDefaultDataSource="true" DataKeyNames="ItemId" BindJsonClick="true">
            <Columns>
                <light:LightBoundField DataField="ItemText" HeaderText="项目" />
                <light:LightBoundField DataField="Amount" HeaderText="金额" />
            </Columns>
        </light:AjaxEditGridView>
    </form>
</body>
</html>
