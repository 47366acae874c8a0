<%@ Page Language="C#" EnableEventValidation="false" %>
<%@ Register Assembly="Belbeto" Namespace="Belbeto.Portal.UI.Controls" TagPrefix="light" %>
<script runat="server">
    // The RDL report viewer of 016 on App_Data/Reports/Expense.rdl (read from appSetting ReportPath, default
    // ~/App_Data/Reports): the category parameter form, the expense items grouped by claim, export of the table.
    public override void VerifyRenderingInServerForm(Control control) { }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>报表</title>
    <link rel="stylesheet" href="../Themes/Styles/global.css" />
    <link rel="stylesheet" href="../Themes/Styles/jquery-ui-1.10.4.custom.css" />
    <script src="../UI/Script/jquery-1.7.2.min.js"></script>
    <script src="../UI/Script/jquery-ui-1.10.4.custom.min.js"></script>
    <script src="../UI/Script/global.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="sm" runat="server" />
        <light:LightReportViewer ID="rvExpense" runat="server" ReportName="Expense" />
    </form>
</body>
</html>
