<%@ Page Language="C#" ValidateRequest="false" Inherits="Belbeto.Portal.BaseSelectorPage" MasterPageFile="~/Selector.master" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="bb" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Belbeto.Organization.Standard" %>
<script runat="server">
    // The user selector (?f={"name":"…"} or ?name=…): lists the users found by name or login (id, name, login as
    // att2), a double-click on a row picks the user (addObject); the users given as InputXML are preselected
    // (addDefualtObject); 确定 reads the chosen users from the master page's OutputXML, shows them and closes the window.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack) LoadData();
    }

    public override void LoadData()
    {
        DataTable users = new UserFactory().SearchUsers(ParseObjectFilter<string>("name") ?? string.Empty);
        DataTable data = new DataTable();
        data.Columns.Add("id"); data.Columns.Add("name"); data.Columns.Add("att2");
        foreach (DataRow user in users.Rows) data.Rows.Add(user["USERID"], user["USERNAME"], user["LOGINID"]);
        grid.ShowJsonRowColName = true;
        grid.DataSource = data;
        grid.DataBind();
        if (!string.IsNullOrEmpty(InputXMLString))
        {
            SelectorParameter input = new SelectorParameter();
            input.LoadParameter(InputXMLString);
            foreach (SelectorParameter.ParamObject obj in input.ObjectList)
            {
                DataRow[] rows = data.Select("id='" + obj.id.Replace("'", "''") + "'");
                if (rows.Length > 0) AddDefaultObject(rows[0], grid, false);
            }
        }
    }

    protected void btnFinish_Click(object sender, EventArgs e)
    {
        foreach (var item in SelectedItems) chosen.Items.Add(new ListItem(Convert.ToString(item[1]), Convert.ToString(item[0])));
        DoFinish();
    }
</script>
<asp:Content ContentPlaceHolderID="main" runat="server">
    <bb:LightPowerGridView ID="grid" runat="server" AutoGenerateColumns="false" BindJsonClick="true" OnJsonClick="addObject">
        <Columns>
            <asp:BoundField HeaderText="姓名" DataField="name" />
            <asp:BoundField HeaderText="登录名" DataField="att2" />
        </Columns>
    </bb:LightPowerGridView>
    <asp:BulletedList ID="chosen" runat="server" />
    <asp:Button ID="btnFinish" runat="server" Text="确定" OnClick="btnFinish_Click" />
</asp:Content>
