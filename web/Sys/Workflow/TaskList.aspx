<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Belbeto.SOA" %>
<%@ Import Namespace="Belbeto.Portal.ACL" %>
<%@ Import Namespace="Belbeto.Organization.Standard" %>
<script runat="server">
    // The signed-in user's task lists: to-do, done and forwarded-to-read; each row opens its form through TransferForm.aspx.
    // Below them the user's consigns (a form's tasks handled by another user for some days), the counts and the recycle list.
    protected readonly WorkflowTaskManager Tasks = new WorkflowTaskManager();

    protected string Open(DataRow row)
    {
        return string.Format("TransferForm.aspx?formid={0}&prcinstid={1}", HttpUtility.UrlEncode(Convert.ToString(row["FORMID"])), row["PROCESSINSTANCEID"]);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ddlConsignForm.DataSource = WorkflowFactory.AllWorkflows;
            ddlConsignForm.DataBind();
            txtConsignStart.Text = DateTime.Today.ToString("yyyy-MM-dd");
            txtConsignEnd.Text = DateTime.Today.AddDays(7).ToString("yyyy-MM-dd");
        }
        else if (!String.IsNullOrEmpty(Request.Form["delConsign"]))
        {
            Tasks.DeleteWorkConsign(new Guid(Request.Form["delConsign"]));
        }
    }

    protected void btnConsign_Click(object sender, EventArgs e)
    {
        User consignee = new UserFactory().CreateUserById(txtConsignTo.Text.Trim().ToUpper());
        DateTime start, end;
        if (consignee == null || !DateTime.TryParse(txtConsignStart.Text, out start) || !DateTime.TryParse(txtConsignEnd.Text, out end))
        {
            lblConsign.Text = "用户不存在或日期有误。";
            return;
        }
        Tasks.AddWorkConsign(ddlConsignForm.SelectedValue, ddlConsignForm.SelectedItem.Text, KPMSUser.UserId, KPMSUser.UserName,
            consignee.UserId, consignee.UserName, start, end, (int)AccessLevel.ReadWrite);
    }

    // A deleted process leaves the recycle list when its tracking is deleted.
    protected void btnRestore_Click(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(Request.Form["recycleId"]))
            ObjectTrackManager.DeleteObjectTrack(new Guid(KPMSUser.UserId), Request.Form["recycleId"], ObjectTrackType.RecycleProcess);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <p><a href="FormDetail.aspx?formid=1&amp;actiontype=2">新建费用报销</a></p>
        <h3>待办</h3>
        <table id="todo">
        <% foreach (DataRow r in Tasks.GetToDoList(100, KPMSUser.UserId, "", "", "").Rows) { %>
            <tr data-prc="<%= r["PROCESSINSTANCEID"] %>"><td><a href="<%= Open(r) %>"><%= HttpUtility.HtmlEncode(r["PROCESSINSTANCENAME"]) %></a></td>
                <td><%= HttpUtility.HtmlEncode(r["ACTIVITYNAME"]) %></td><td><%= r["RECEIVEDATETIME"] %></td></tr>
        <% } %>
        </table>
        <h3>已办</h3>
        <table id="done">
        <% foreach (DataRow r in Tasks.GetDoneTaskList(new Guid(KPMSUser.UserId), -1, "", "").Rows) { %>
            <tr data-prc="<%= r["PROCESSINSTANCEID"] %>"><td><a href="<%= Open(r) %>"><%= HttpUtility.HtmlEncode(r["PROCESSINSTANCENAME"]) %></a></td>
                <td><%= HttpUtility.HtmlEncode(r["PROCESSNAME"]) %></td><td><%= r["PROLASTRUNDATE"] %></td></tr>
        <% } %>
        </table>
        <h3>传阅</h3>
        <table id="forward">
        <% foreach (DataRow r in Tasks.GetForwardList(KPMSUser.UserId, "").Rows) { %>
            <tr data-prc="<%= r["PROCESSINSTANCEID"] %>"><td><a href="<%= Open(r) %>&amp;forwardid=<%= r["FORWARDID"] %>"><%= HttpUtility.HtmlEncode(r["PROCESSINSTANCENAME"]) %></a></td>
                <td><%= HttpUtility.HtmlEncode(r["SENDUSERNAME"]) %></td><td class="read"><%= r["READDATETIME"] %></td></tr>
        <% } %>
        </table>
        <h3>委托</h3>
        <table id="consign">
        <% foreach (DataRow r in Tasks.GetConsignList(KPMSUser.UserId).Rows) { %>
            <tr><td><%= HttpUtility.HtmlEncode(r["FORMNAME"]) %></td><td><%= HttpUtility.HtmlEncode(r["CONSIGNUSERNAME"]) %></td>
                <td><%= r["STARTDATE"] %></td><td><%= r["ENDDATE"] %></td><td><button type="submit" name="delConsign" value="<%= r["FLAGID"] %>">删除</button></td></tr>
        <% } %>
        </table>
        <asp:DropDownList ID="ddlConsignForm" runat="server" DataTextField="FormName" DataValueField="FormID" />
        委托给(登录名) <asp:TextBox ID="txtConsignTo" runat="server" />
        从 <asp:TextBox ID="txtConsignStart" runat="server" /> 到 <asp:TextBox ID="txtConsignEnd" runat="server" />
        <asp:Button ID="btnConsign" runat="server" Text="委托" OnClick="btnConsign_Click" />
        <asp:Label ID="lblConsign" runat="server" />
        <p id="counts">待办 <%= WorkflowTaskManager.GetToDoItemsCount(new Guid(KPMSUser.UserId), "") %>，其中本人 <%= WorkflowTaskManager.GetTodoAndForwardCount(KPMSUser.UserId, "", ((int)WorkflowTaskManager.ConsignType.None).ToString()) %></p>
        <h3>回收站</h3>
        <table id="recycle">
        <% DataRow[] tracked = ObjectTrackManager.GetObjectTrack(new Guid(KPMSUser.UserId), ObjectTrackType.RecycleProcess).Select();
           foreach (DataRow r in Tasks.GetRecycleTaskList(new Guid(KPMSUser.UserId), (int)Belbeto.XPDL.Standard.ProcessTypeStatus.Deleted, "").Rows) { %>
            <tr data-prc="<%= r["PROCESSINSTANCEID"] %>"><td><% if (tracked.Any(t => string.Equals(Convert.ToString(t["OBJECTID"]), Convert.ToString(r["PROCESSINSTANCEID"]), StringComparison.OrdinalIgnoreCase))) { %><input type="radio" name="recycleId" value="<%= r["PROCESSINSTANCEID"] %>" /><% } %></td>
                <td><%= HttpUtility.HtmlEncode(r["PROCESSINSTANCENAME"]) %></td><td><%= r["LASTRUNDATE"] %></td></tr>
        <% } %>
        </table>
        <asp:Button ID="btnRestore" runat="server" Text="移出回收站" OnClick="btnRestore_Click" />
    </form>
</body>
</html>
