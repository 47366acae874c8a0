<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Belbeto.Portal.ACL" %>
<script runat="server">
    // ACL administration (?secid=2A..04, administrator only): ?obj= lists the rules of a security object, grants an
    // operator a level on it (an operator that has a rule on it gets the new level) and revokes a rule;
    // ?user= lists the pages (with their modules) and the workflow forms the user may see, with the level.
    protected DataTable Rules, Pages, Forms;
    // Without ?secid the page answers its own security object (PORTALPAGES 权限管理).
    public override Guid ObjectId { get { return base.ObjectId == Guid.Empty ? new Guid("2A000000-0000-4000-8000-000000000004") : base.ObjectId; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        AccessController controller = new AccessController();
        if (Request.HttpMethod == "POST" && !string.IsNullOrEmpty(Request.Form["revoke"]))
        {
            controller.DeleteObjectACL(new Guid(Request.Form["revoke"]));
        }
        else if (Request.HttpMethod == "POST" && Request.Form["grant"] != null)
        {
            var oper = new SecurityOperator { OperatorId = new Guid(Request.Form["operId"]), OperatorName = Request.Form["operName"] };
            controller.AddObjectACL(new Guid(Request["obj"]), (ObjectSecurityType)int.Parse(Request.Form["objType"]),
                (AccessLevel)int.Parse(Request.Form["level"]), new List<SecurityOperator> { oper }, (OperatorType)int.Parse(Request.Form["operType"]));
        }
        if (!string.IsNullOrEmpty(Request["obj"])) Rules = controller.GetObjectACL(new Guid(Request["obj"]));
        if (!string.IsNullOrEmpty(Request["user"]))
        {
            Pages = AccessController.GetUserPageACL(new Guid(Request["user"]));
            Forms = AccessController.GetUserFormAcl(new Guid(Request["user"]));
        }
    }

    protected static string Level(object level) { return Convert.ToString(level); }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <% if (Rules != null) { %>
        <table id="rules">
            <% foreach (DataRow r in Rules.Rows) { %>
            <tr><td><%= HttpUtility.HtmlEncode(r["OPERATORNAME"]) %></td><td><%= (OperatorType)Convert.ToInt32(r["OPERATORTYPE"]) %></td><td><%= Level(r["ACCESSLEVEL"]) %></td>
                <td><button name="revoke" value="<%= r["RULEID"] %>">撤销</button></td></tr>
            <% } %>
        </table>
        <p>
            <input name="operId" placeholder="操作员Id" /> <input name="operName" placeholder="名称" />
            <select name="operType"><option value="0">用户</option><option value="1">角色</option><option value="2">组织单元</option><option value="3">组织单元+角色</option></select>
            <select name="objType"><option value="0">模块</option><option value="1">页面</option><option value="2">流程表单</option><option value="5">部件</option></select>
            <select name="level"><% for (int i = 0; i <= 6; i++) { %><option><%= i %></option><% } %></select>
            <button name="grant" value="1">授权</button>
        </p>
        <% } %>
        <% if (Pages != null) { %>
        <table id="pages">
            <% foreach (DataRow r in Pages.Rows) { %><tr><td><%= HttpUtility.HtmlEncode(r["MODULENAME"]) %></td><td><%= HttpUtility.HtmlEncode(r["PAGENAME"]) %></td><td><%= Level(r["ACCESSLEVEL"]) %></td></tr><% } %>
        </table>
        <table id="forms">
            <% foreach (DataRow r in Forms.Rows) { %><tr><td><%= HttpUtility.HtmlEncode(r["FORMNAME"]) %></td><td><%= Level(r["ACCESSLEVEL"]) %></td></tr><% } %>
        </table>
        <% } %>
    </form>
</body>
</html>
