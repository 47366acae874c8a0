<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<%@ Import Namespace="Belbeto.Portal.UI.Controls" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="light" %>
<script runat="server">
    // The charts of 016 over the seeded expense rows: a bar EChart of the claim's items, a pie EChart of the
    // amounts per category (a click on the bar chart opens ?echartSeri=&echartCate=&echartVal=, shown back), and a Flot bar chart of the
    // items (the button opens it, in FlotChart's dialog).
    static DataTable Query(string sql)
    {
        SqlDialectBase db = SqlDialectFactory.DBDialectInstance;
        return db.ExecuteDataSet(db.GetSqlStringCommand(sql)).Tables[0];
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        EChart.OutputParams clicked = EChart.BuildOutputParams(Request);
        if (clicked.SerieName != null) clickedPoint.Text = HttpUtility.HtmlEncode(clicked.SerieName + "/" + clicked.CategoryValue + "/" + clicked.Value);
        if (IsPostBack) return;
        DataTable items = Query("SELECT ItemText, Amount FROM XFormExpenseItem ORDER BY ItemId");
        ecItems.BindAxisECharts(items, EChart.EChartsType.Bar, "ItemText", new Dictionary<string, string> { { "金额", "Amount" } }, true);
        ecCategories.BindNonAxisECharts(Query("SELECT c.CategoryName, SUM(e.Amount) AS Amount FROM XFormExpense e JOIN XFormCategory c ON c.CategoryCode=e.Category GROUP BY c.CategoryName"), EChart.EChartsType.Pie);
        int x = 0;
        foreach (DataRow row in items.Rows)
        {
            FlotChart.FlotChartData data = new FlotChart.FlotChartData { ChartType = FlotChart.ChartType.bar, label = (string)row["ItemText"], xlabel = (string)row["ItemText"] };
            data.data.Add(new[] { x++, Convert.ToInt32(row["Amount"]) });
            flotItems.Series.Add(data);
        }
        flotItems.GenerateReport();
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>图表控件</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm" runat="server" />
        <light:EChart ID="ecItems" runat="server" MainTitle="报销明细" Width="500px" Height="300px" ClickOpenUrl="Charts.aspx" />
        <light:EChart ID="ecCategories" runat="server" MainTitle="类别" Width="500px" Height="300px" />
        <p>点击：<asp:Label ID="clickedPoint" runat="server" /></p>
        <input type="button" id="btnFlot" value="Flot 图" onclick="flotItems_Fun()" />
        <light:FlotChart ID="flotItems" runat="server" ChartTitle="报销明细" />
    </form>
</body>
</html>
