<%@ Page Language="C#" ValidateRequest="false" Inherits="Belbeto.Portal.BaseSelectorPage" MasterPageFile="~/Selector.master" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="bb" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Belbeto.Portal.BDM" %>
<script runat="server">
    // The object selector of LightObjectRefBtn (?dictcode=, ?SingleMutiple=s|m): the rows of the dictionary's table,
    // each with id (its key), name (its first other column) and every column under its code; a click on a row picks
    // it (addObject; one row unless SingleMutiple=m), 确定 closes the dialog, whose opener reads the rows picked.
    public override string DictCode { get { return Request["dictcode"]; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Dict == null) throw new HttpException(404, "No dictionary " + DictCode);
        if (!IsPostBack) LoadData();
    }

    public override void LoadData()
    {
        List<Column> columns = Dict.Columns.Where(c => c.Enabled && c.Visible).ToList();
        Column key = Dict.Columns.FirstOrDefault(c => c.IsPK) ?? columns[0];
        Column name = columns.FirstOrDefault(c => c != key) ?? key;
        Microsoft.Practices.EnterpriseLibrary.Data.Database db = string.IsNullOrEmpty(Dict.DataConName)
            ? AppConfig.PortalDataBase : BDDataConFactory.GetDataCon(Dict.DataConName).CreateDatabase();
        // The table and column names are the dictionary's own.
        DataTable rows = db.ExecuteDataSet(db.GetSqlStringCommand("SELECT " + string.Join(",", columns.Select(c => c.Code).Union(new[] { key.Code })) + " FROM " + Dict.DictCode)).Tables[0];
        DataTable data = new DataTable();
        data.Columns.Add("id"); data.Columns.Add("name");
        foreach (Column c in columns) data.Columns.Add(c.Code);
        foreach (DataRow row in rows.Rows)
            data.Rows.Add(new object[] { row[key.Code], row[name.Code] }.Concat(columns.Select(c => row[c.Code])).ToArray());
        foreach (Column c in columns) grid.Columns.Add(new BoundField { HeaderText = c.Name, DataField = c.Code });
        grid.ShowJsonRowColName = true;
        grid.OnJsonClick = Request["SingleMutiple"] == "m" ? "addObject" : "addSingleObject";
        grid.RecordsCount = data.Rows.Count;
        grid.DataSource = data;
        grid.DataBind();
    }

    protected void btnFinish_Click(object sender, EventArgs e)
    {
        DoFinish();
    }
</script>
<asp:Content ContentPlaceHolderID="main" runat="server">
    <script>function addSingleObject(json) { addObject(json, true); $(event.currentTarget).css('background', '#fe9').siblings().css('background', ''); }</script>
    <bb:LightPowerGridView ID="grid" runat="server" AutoGenerateColumns="false" BindJsonClick="true" JsonClickMode="onclick" />
    <asp:Button ID="btnFinish" runat="server" Text="确定" OnClick="btnFinish_Click" />
</asp:Content>
