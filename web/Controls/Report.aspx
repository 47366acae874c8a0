<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" EnableEventValidation="false" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="light" %>
<script runat="server">
    // The RDL report viewer of 016 on App_Data/Reports/Expense.rdl: the category parameter form, the expense items
    // grouped by claim, export of the table.
    public override void VerifyRenderingInServerForm(Control control) { }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>报表</title></head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm" runat="server" />
        <light:LightReportViewer ID="rvExpense" runat="server" ReportName="Expense" />
    </form>
</body>
</html>
