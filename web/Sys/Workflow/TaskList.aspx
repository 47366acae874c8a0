<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Belbeto.SOA" %>
<script runat="server">
    // The signed-in user's task lists: to-do, done and forwarded-to-read; each row opens its form through TransferForm.aspx.
    protected readonly WorkflowTaskManager Tasks = new WorkflowTaskManager();

    protected string Open(DataRow row)
    {
        return string.Format("TransferForm.aspx?formid={0}&prcinstid={1}", HttpUtility.UrlEncode(Convert.ToString(row["FORMID"])), row["PROCESSINSTANCEID"]);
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
