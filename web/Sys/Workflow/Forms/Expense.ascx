<%@ Control Language="C#" Inherits="Belbeto.Portal.BaseWorkflowForm" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<script runat="server">
    // The sample expense claim as a workflow form: its fields are bound to XFormExpense by their Field attribute.
    public override void InitBusinessObjectData()
    {
        BusinessObjectData = new Dictionary<string, string> {
            { "XFormExpense", "SELECT * FROM XFormExpense WHERE ExpenseId='" + BusinessObjectId.Replace("'", "''") + "'" } };
    }

    // The claim as stored: the transition conditions (Amount > 1000) are evaluated on it.
    public override DataSet ConditionDataSet
    {
        get
        {
            DataSet ds = new DataSet();
            foreach (KeyValuePair<string, string> table in BusinessObjectData)
                PortalDB.LoadScopeDataSet(CommandType.Text, table.Value, ds, new[] { table.Key });
            return ds;
        }
    }

    protected override void BusinessPage_SavingData(string tableName, DataRow row)
    {
        if (row.RowState == DataRowState.Added) row["ExpenseId"] = BusinessObjectId;
        base.BusinessPage_SavingData(tableName, row);
    }

    public string ClaimTitle { get { return txtTitle.Text; } }
</script>
<table>
    <tr><td>标题</td><td><asp:TextBox ID="txtTitle" runat="server" Field="Title" Req="1" /></td></tr>
    <tr><td>类别</td><td><asp:DropDownList ID="ddlCategory" runat="server" Field="Category">
        <asp:ListItem Value="TRAVEL">差旅</asp:ListItem><asp:ListItem Value="OFFICE">办公</asp:ListItem></asp:DropDownList></td></tr>
    <tr><td>金额</td><td><asp:TextBox ID="txtAmount" runat="server" Field="Amount" Req="1" /></td></tr>
</table>
