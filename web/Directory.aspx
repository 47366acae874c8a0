<%@ Page Language="C#" %>
<%@ Assembly Name="System.DirectoryServices, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Belbeto.LDAP" %>
<script runat="server">
    // Directory (009): authenticate against SSOLDAPPath (ADHelper), the OU tree and the users of an OU
    // read with the sync settings (ADHelper(LDAPSync)), the sync settings (LDAPSync, PORTALCONFIG), and
    // account administration (OperateAD, bound with the settings' account: create, enable, disable, reset
    // the password, rename, move, delete and read an account; create and delete a unit or a group, add an
    // account to a group). Each call's error is shown as it comes, so what the directory or the runtime
    // refuses stays visible.
    protected LDAPSync sync;
    protected DataTable units, users;
    protected DomainUser info;
    protected string message;

    protected void Page_Load(object sender, EventArgs e)
    {
        sync = LDAPSync.Instance;
        string action = Request.Form["action"];
        if (Request.HttpMethod == "POST" && action != null)
        {
            message = Run(action);
            sync = LDAPSync.Instance;
        }
        if (!string.IsNullOrEmpty(sync.Path))
        {
            try { units = new ADHelper(sync).GetAllOU(false); }
            catch (Exception ex) { message += " 组织单位: " + ex.Message; }
        }
        if (!string.IsNullOrEmpty(Request["ou"]))
        {
            try { users = new ADHelper(sync).GetUserByOUName(Request["ou"]); }
            catch (Exception ex) { message += " 用户: " + ex.Message; }
        }
    }

    string Run(string action)
    {
        try
        {
            switch (action)
            {
                case "login":
                    return new ADHelper().IsAuthenticated(Request.Form["loginId"], Request.Form["pwd"]) ? "验证通过" : "验证失败";
                case "save":
                    sync.Path = Request.Form["path"];
                    sync.LoginName = Request.Form["loginName"];
                    if (!string.IsNullOrEmpty(Request.Form["password"])) sync.Password = Request.Form["password"];
                    sync.RootName = Request.Form["rootName"];
                    sync.IsCreateRoot = Request.Form["isCreateRoot"] != null;
                    sync.IsThisRoot = Request.Form["isThisRoot"] != null;
                    sync.IsCreateCode = Request.Form["isCreateCode"] != null;
                    sync.IsSyncUser = Request.Form["isSyncUser"] != null;
                    sync.Save();
                    return "已保存";
                case "delete":
                    sync.Delete();
                    return "已删除";
            }
            // Account administration: the server and domain come from the settings' path,
            // LDAP://host:port/DC=a,DC=b gives "host:port" and "a.b".
            Uri uri = new Uri(sync.Path);
            string domain = string.Join(".", uri.AbsolutePath.Trim('/').Split(',')
                .Where(p => p.Trim().StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                .Select(p => Uri.UnescapeDataString(p.Trim().Substring(3))));
            OperateAD ad = new OperateAD(domain, uri.Authority, sync.LoginName, sync.Password);
            string loginId = Request.Form["account"];
            switch (action)
            {
                case "create":
                    // The password is set once the account has its flags: AddADAccount writes them after its
                    // SetPassword, which Mono can't Invoke, and a user list fails on an account without them.
                    ad.AddADAccount(Request.Form["unit"], new DomainUser { LoginId = loginId, UserName = Request.Form["userName"], Email = Request.Form["email"] });
                    return "已创建 " + loginId + (string.IsNullOrEmpty(Request.Form["newPwd"]) || ad.SetUserPassword(loginId, Request.Form["newPwd"]) ? "" : "，密码设置失败");
                case "enable":
                    return ad.EnableAccount(loginId) ? "已启用 " + loginId : "启用失败";
                case "disable":
                    return ad.DisableAccount(loginId) ? "已禁用 " + loginId : "禁用失败";
                case "password":
                    return ad.SetUserPassword(loginId, Request.Form["newPwd"]) ? "密码已重置" : "密码重置失败";
                case "rename":
                    return ad.RenameUser(loginId, Request.Form["userName"]) ? "已改名 " + loginId : "改名失败";
                case "move":
                    return ad.MoveADAccount(Request.Form["unit"], loginId) ? "已移动 " + loginId : "移动失败";
                case "remove":
                    return ad.DeleteADAccount(loginId) ? "已删除 " + loginId : "删除失败";
                case "info":
                    info = ad.GetAdUserInfo(loginId);
                    return info == null ? "未找到 " + loginId : "";
                case "createUnit":
                    return ad.CreateOrganizeUnit(Request.Form["name"], Request.Form["unit"]).Path != "" ? "已创建组织单位 " + Request.Form["name"] : "创建组织单位失败";
                case "deleteUnit":
                    return ad.DeleteOrganizeUnit(Request.Form["name"], Request.Form["unit"]) ? "已删除组织单位 " + Request.Form["name"] : "删除组织单位失败";
                case "createGroup":
                    return ad.CreateGroup(Request.Form["name"], Request.Form["unit"]) ? "已创建组 " + Request.Form["name"] : "创建组失败";
                case "deleteGroup":
                    return ad.DeleteGroup(Request.Form["name"], Request.Form["unit"]) ? "已删除组 " + Request.Form["name"] : "删除组失败";
                case "addToGroup":
                    return ad.AddUserToGroup(loginId, Request.Form["name"], Request.Form["unit"]) ? "已加入组 " + Request.Form["name"] : "加入组失败";
            }
            return "";
        }
        catch (Exception ex)
        {
            return action + ": " + ex.Message;
        }
    }

    // The rows come depth first from ADHelper, each unit before its children: a unit's path (A/B, as
    // OperateAD takes it) follows the ParentId links up to a unit with no parent row.
    string UnitPath(DataRow row)
    {
        string path = Convert.ToString(row["OrgName"]);
        while (row != null && row["ParentId"] != DBNull.Value)
        {
            row = units.Select("OrgId='" + row["ParentId"] + "'").FirstOrDefault();
            if (row != null) path = row["OrgName"] + "/" + path;
        }
        return path;
    }

    // The path of the unit chosen in the tree (?ou=name), the default unit of the forms.
    string SelectedUnit()
    {
        DataRow row = units == null ? null : units.Rows.Cast<DataRow>().FirstOrDefault(r => Equals(r["OrgName"], Request["ou"]));
        return row == null ? Request["ou"] : UnitPath(row);
    }

    static string H(object o)
    {
        return HttpUtility.HtmlEncode(Convert.ToString(o));
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>目录</title></head>
<body>
    <p id="message"><%= H(message) %></p>

    <h3>登录验证</h3>
    <form method="post">
        <input name="loginId" size="50" placeholder="登录名（AD）或 DN（LDAP）" /> <input name="pwd" type="password" placeholder="密码" />
        <button name="action" value="login">验证</button>
    </form>

    <h3>同步设置</h3>
    <form method="post" id="settings">
        <input name="path" size="50" placeholder="LDAP://host:port/DC=..." value="<%= H(sync.Path) %>" />
        <input name="loginName" size="40" placeholder="账号" value="<%= H(sync.LoginName) %>" />
        <input name="password" type="password" placeholder="密码（空则不变）" /><br />
        <input name="rootName" placeholder="根单位名称" value="<%= H(sync.RootName) %>" />
        <label><input type="checkbox" name="isCreateRoot" <%= sync.IsCreateRoot ? "checked" : "" %> />创建根单位</label>
        <label><input type="checkbox" name="isThisRoot" <%= sync.IsThisRoot ? "checked" : "" %> />本级为根</label>
        <label><input type="checkbox" name="isCreateCode" <%= sync.IsCreateCode ? "checked" : "" %> />生成编码</label>
        <label><input type="checkbox" name="isSyncUser" <%= sync.IsSyncUser ? "checked" : "" %> />同步用户</label>
        <button name="action" value="save">保存</button> <button name="action" value="delete">删除设置</button>
    </form>

    <h3>组织单位</h3>
    <form method="get"><input name="ou" placeholder="组织单位名称" value="<%= H(Request["ou"]) %>" /> <button>用户</button></form>
    <ul id="units">
        <% if (units != null) foreach (DataRow row in units.Rows) { %>
        <li style="margin-left:<%= (UnitPath(row).Split('/').Length - 1) * 2 %>em"><a href="?ou=<%= HttpUtility.UrlEncode(Convert.ToString(row["OrgName"])) %>"><%= H(row["OrgName"]) %></a></li>
        <% } %>
    </ul>

    <% if (users != null) { %>
    <h3>用户：<%= H(Request["ou"]) %></h3>
    <table id="users">
        <tr><th>姓名</th><th>登录名</th><th>启用</th></tr>
        <% foreach (DataRow row in users.Rows) { %>
        <tr><td><%= H(row["UserName"]) %></td><td><%= H(row["LoginId"]) %></td><td><%= H(row["IsActivated"]) %></td></tr>
        <% } %>
    </table>
    <% } %>

    <h3>账户管理</h3>
    <form method="post">
        <input name="account" placeholder="登录名" /> <input name="userName" placeholder="姓名" />
        <input name="unit" placeholder="组织单位（A/B）" value="<%= H(SelectedUnit()) %>" />
        <input name="email" placeholder="邮箱" /> <input name="newPwd" type="password" placeholder="新密码" /><br />
        <button name="action" value="create">创建</button> <button name="action" value="enable">启用</button>
        <button name="action" value="disable">禁用</button> <button name="action" value="password">重置密码</button>
        <button name="action" value="rename">改名（姓名）</button> <button name="action" value="move">移动（组织单位）</button>
        <button name="action" value="remove">删除</button> <button name="action" value="info">详情</button>
    </form>
    <% if (info != null) { %>
    <table id="info">
        <tr><th>登录名</th><th>姓名</th><th>UPN</th><th>邮箱</th><th>电话</th><th>部门</th></tr>
        <tr><td><%= H(info.LoginId) %></td><td><%= H(info.UserName) %></td><td><%= H(info.UserPrincipalName) %></td>
            <td><%= H(info.Email) %></td><td><%= H(info.Telephone) %></td><td><%= H(info.Department) %></td></tr>
    </table>
    <% } %>

    <h3>组织单位与组</h3>
    <form method="post">
        <input name="name" placeholder="组织单位或组名称" /> <input name="unit" placeholder="所在组织单位（A/B）" value="<%= H(SelectedUnit()) %>" />
        <input name="account" placeholder="登录名（加入组）" /><br />
        <button name="action" value="createUnit">创建组织单位</button> <button name="action" value="deleteUnit">删除组织单位</button>
        <button name="action" value="createGroup">创建组</button> <button name="action" value="deleteGroup">删除组</button>
        <button name="action" value="addToGroup">加入组</button>
    </form>
</body>
</html>
