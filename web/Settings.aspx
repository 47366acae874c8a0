<%@ Page Language="C#" %>
<%@ Import Namespace="Belbeto.Configuration" %>
<script runat="server">
    // Portal parameter lists (PortalParam): read by name, add an item and save, or delete the list.
    PortalParam param;

    protected void Page_Load(object sender, EventArgs e)
    {
        string name = Request["name"];
        if (string.IsNullOrEmpty(name)) return;
        param = new PortalParam(name);
        param.Read();
        if (Request.HttpMethod == "POST")
        {
            if (Request.Form["delete"] != null)
            {
                param.Delete();
            }
            else
            {
                if (param.Id == Guid.Empty) param = new PortalParam { Name = name };
                param.Items.Add(new PortalParam.Item { Text = Request.Form["text"], Value = Request.Form["value"], Sort = int.Parse(Request.Form["sort"] ?? "0") });
                param.Save();
            }
            param = new PortalParam(name);
            param.Read();
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>门户参数</title></head>
<body>
    <form method="get"><input name="name" value="<%= HttpUtility.HtmlAttributeEncode(Request["name"]) %>" /> <button>读取</button></form>
    <% if (param != null) { %>
    <table id="items">
        <% foreach (PortalParam.Item item in param.Items) { %>
        <tr><td><%= item.Sort %></td><td><%= HttpUtility.HtmlEncode(item.Value) %></td><td><%= HttpUtility.HtmlEncode(item.Text) %></td></tr>
        <% } %>
    </table>
    <form method="post">
        <input name="value" placeholder="值" /> <input name="text" placeholder="文本" /> <input name="sort" value="0" />
        <button name="save">保存</button> <button name="delete">删除参数</button>
    </form>
    <% } %>
</body>
</html>
