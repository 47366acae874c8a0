<%@ Page Language="C#" %>
<%@ Import Namespace="Belbeto.Organization.Standard" %>
<script runat="server">
    // Sign-in: the user is checked with UserFactory.GetUserByAuthInfo; the forms ticket carries the login id.
    string message;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.HttpMethod != "POST") return;
        User user = new UserFactory().GetUserByAuthInfo(Request.Form["loginId"] ?? string.Empty, Request.Form["password"] ?? string.Empty);
        if (user == null)
        {
            message = "用户名或密码错误。";
            return;
        }
        FormsAuthentication.RedirectFromLoginPage(user.LoginId, false);
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%= HttpUtility.HtmlEncode(AppConfig.Instance.PortalTitle) %></title></head>
<body>
    <h1 id="portalTitle"><%= HttpUtility.HtmlEncode(AppConfig.Instance.PortalTitle) %></h1>
    <form method="post">
        <input name="loginId" placeholder="登录名" /> <input name="password" type="password" placeholder="密码" />
        <button>登录</button>
    </form>
    <% if (message != null) { %><p id="message"><%= message %></p><% } %>
</body>
</html>
