<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Belbeto.Organization.Standard" %>
<script runat="server">
    // Organisation administration (PORTALPAGES 组织管理): q= searches the units by name (SearchOrgUnits), level= lists
    // the departments of that level (GetDeptInfo); ?unit= shows the unit (GetOrgOfficialTable), its child departments
    // and its users (OrganizationDepartment) and imports users into it, one "登录名,姓名" a line (UserFactory.BatchInsert);
    // the roles are listed (GetAllRoles), created, for the unit shown if any (CreateRole), and deleted (DeleteRoleType).
    protected DataTable Units, Unit, Children, Roles;
    protected string[] Depts;
    protected Users Members;
    // Without ?secid the page answers its own security object (PORTALPAGES 组织管理).
    public override Guid ObjectId { get { return base.ObjectId == Guid.Empty ? new Guid("2A000000-0000-4000-8000-000000000007") : base.ObjectId; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        string unit = Request.QueryString["unit"];
        switch (Request.Form["action"])
        {
            case "import":
                DataTable users = new DataTable();
                users.Columns.Add("LoginId"); users.Columns.Add("UserName");
                foreach (string line in Request.Form["users"].Split('\n'))
                {
                    string[] cells = line.Split(',', '\t');
                    if (cells.Length == 2 && cells[0].Trim() != "") users.Rows.Add(cells[0].Trim(), cells[1].Trim());
                }
                UserFactory.BatchInsert(users, "LoginId", "UserName", new Guid(unit));
                break;
            case "createrole":
                Role.CreateRole(Request.Form["roleName"], int.Parse(Request.Form["roleLevel"]), (RoleScope)int.Parse(Request.Form["roleScope"]),
                    string.IsNullOrEmpty(unit) ? (Guid?)null : new Guid(unit), Request.Form["roleMemo"]);
                break;
            case "deleterole":
                Role.DeleteRoleType(Request.Form["roleId"]);
                break;
        }
        Units = new OrganizationFactory().SearchOrgUnits(Request.Form["q"]);
        if (!string.IsNullOrEmpty(Request.Form["level"])) Depts = OrganizationFactory.GetDeptInfo(new[] { Request.Form["level"] });
        if (!string.IsNullOrEmpty(unit))
        {
            Unit = new OrganizationFactory().GetOrgOfficialTable(new Dictionary<string, object> { { "UnitId", unit } });
            OrganizationDepartment dept = new OrganizationDepartment(unit);
            Children = dept.GetChildDepartment();
            Members = dept.GetAllUsers();
        }
        Roles = Role.GetAllRoles();
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>组织管理</title></head>
<body>
    <form id="form1" runat="server">
        <p><input name="q" placeholder="单位名称" value="<%= HttpUtility.HtmlAttributeEncode(Request.Form["q"]) %>" />
            <select name="level"><option value="">全部级别</option><% for (int i = 1; i <= 3; i++) { %><option<%= Request.Form["level"] == i.ToString() ? " selected" : "" %>><%= i %></option><% } %></select>
            <button name="action" value="search">查找</button></p>
        <table id="units">
            <% foreach (DataRow r in Units.Rows) { %><tr><td><a href="Organization.aspx?unit=<%= r["ORGUNITID"] %>"><%= HttpUtility.HtmlEncode(r["ORGUNITNAME"]) %></a></td><td><%= HttpUtility.HtmlEncode(r["ORGUNITCODE"]) %></td><td><%= r["ORGUNITLEVEL"] %></td></tr><% } %>
        </table>
        <% if (Depts != null) { %>
        <table id="depts">
            <% foreach (string d in Depts) { string[] info = d.Split('|'); %><tr><td><a href="Organization.aspx?unit=<%= info[0] %>"><%= HttpUtility.HtmlEncode(info[2]) %></a></td><td><%= HttpUtility.HtmlEncode(info[1]) %></td></tr><% } %>
        </table>
        <% } %>
        <% if (Unit != null && Unit.Rows.Count > 0) { %>
        <h3 id="unit"><%= HttpUtility.HtmlEncode(Unit.Rows[0]["ORGUNITNAME"]) %> (<%= HttpUtility.HtmlEncode(Unit.Rows[0]["ORGUNITCODE"]) %>)</h3>
        <table id="children"><caption>下级部门</caption>
            <% foreach (DataRow r in Children.Rows) { %><tr><td><a href="Organization.aspx?unit=<%= r["OrgUnitId"] %>"><%= HttpUtility.HtmlEncode(r["OrgUnitName"]) %></a></td><td><%= HttpUtility.HtmlEncode(r["OrgUnitCode"]) %></td></tr><% } %>
        </table>
        <table id="members"><caption>人员</caption>
            <% foreach (User u in Members) { %><tr><td><%= HttpUtility.HtmlEncode(u.LoginId) %></td><td><%= HttpUtility.HtmlEncode(u.UserName) %></td><td><%= HttpUtility.HtmlEncode(u.OrganizationName) %></td></tr><% } %>
        </table>
        <p><textarea name="users" rows="4" cols="40" placeholder="登录名,姓名（每行一人）"></textarea> <button name="action" value="import">导入人员</button></p>
        <% } %>
        <table id="roles"><caption>角色</caption>
            <% foreach (DataRow r in Roles.Rows) { %><tr><td><%= HttpUtility.HtmlEncode(r["ROLENAME"]) %></td><td><%= r["ROLELEVEL"] %></td><td><%= (RoleScope)Convert.ToInt32(r["ROLESCOPE"]) %></td>
                <td><button name="action" value="deleterole" onclick="this.form.roleId.value='<%= r["ROLEID"] %>'">删除</button></td></tr><% } %>
        </table>
        <input type="hidden" name="roleId" />
        <p><input name="roleName" placeholder="角色名" /> <input name="roleLevel" value="1" size="2" />
            <select name="roleScope"><% for (int i = 0; i < (int)RoleScope.All; i++) { %><option value="<%= i %>"><%= (RoleScope)i %></option><% } %></select>
            <input name="roleMemo" placeholder="说明" /> <button name="action" value="createrole">新建角色</button></p>
    </form>
</body>
</html>
