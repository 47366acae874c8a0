<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<script runat="server">
    // Without ?secid the page answers its own security object (PORTALPAGES 业务数据).
    public override Guid ObjectId { get { return base.ObjectId == Guid.Empty ? new Guid("2A000000-0000-4000-8000-000000000002") : base.ObjectId; } }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
    <%-- A page under access control (?secid=): BasePage checks the page's access level, then enables or hides
         the controls by their AccessLevel/AccessGrant attributes and the extra-action buttons by ExAction. --%>
    <form id="form1" runat="server">
        <p id="access"><%= CurrentAccess %></p>
        <asp:TextBox ID="txtTitle" runat="server" AccessLevel="3" />
        <asp:Button ID="btnDelete" runat="server" Text="删除" AccessLevel="4" />
        <asp:Button ID="btnPurge" runat="server" Text="彻底删除" AccessLevel="5" AccessGrant="1" />
        <asp:Button ID="btnExport" runat="server" Text="导出" ExAction="Export" />
        <asp:Button ID="btnApprove" runat="server" Text="审批" ExAction="Approve" />
    </form>
</body>
</html>
