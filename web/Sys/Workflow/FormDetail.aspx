<%@ Page Language="C#" Inherits="Belbeto.Portal.BaseFormPage" %>
<%@ Register TagPrefix="wf" TagName="Expense" Src="Forms/Expense.ascx" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Belbeto.Portal" %>
<%@ Import Namespace="Belbeto.Portal.ACL" %>
<%@ Import Namespace="Belbeto.SOA" %>
<%@ Import Namespace="Belbeto.Organization.Standard" %>
<script runat="server">
    // The workflow form of catalogued form ?formid= over the claim ?bizId=. actiontype 2: a new claim, started as a process instance;
    // 3: the task ?prcinstid=&actinstid= with the send panel of the next steps and their participants, sent with
    // an opinion, forwarded or force-finished (on a consultation, 发送 answers it); 1: read only (the sender may
    // withdraw an unread task).
    protected override void OnInit(EventArgs e)
    {
        WFFormControl = wfForm;
        base.OnInit(e);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        ClientScript.RegisterClientScriptInclude("workflow", ResolveUrl("~/UI/Script/workflow.js"));
        if (IsPostBack) return;
        FormName = FormDefinition.FormName;
        FormURI = FormDefinition.FormURI;
        FormObjectId = FormDefinition.ObjectId;
        if (ActionType == AccessLevel.Create)
        {
            pnlCreate.Visible = true;
            return;
        }
        ProcessManager = BuildWorkflowManager();
        FormInstanceName = ProcessManager.WorkflowProcessInstanceName;
        ProcessManager.BusinessId = BusinessObjectId;
        wfForm.CurrentActivityId = ProcessManager.CurrentActivity.Id;
        wfForm.CurrentActivityName = ProcessManager.CurrentActivity.Name;
        wfForm.InitBusinessObjectData();
        wfForm.LoadData();
        BuildFormContext(ProcessManager);
        if (ActionType == AccessLevel.ReadWrite)
        {
            pnlTask.Visible = true;
        }
        else
        {
            pnlRead.Visible = true;
        }
    }

    // The task's further actions (deliver, delete) and the sender's press follow the task and read panels; a
    // forwarded form opened with ?forwardid= is marked read; the send panel of the next steps on the claim as
    // stored, on each answer that shows the task.
    protected void Page_PreRender(object sender, EventArgs e)
    {
        pnlTaskMore.Visible = pnlTask.Visible;
        pnlReadMore.Visible = pnlRead.Visible;
        pnlProcess.Visible = ActionType != AccessLevel.Create;
        if (!IsPostBack && !string.IsNullOrEmpty(ForwardId)) WorkflowTaskManager.SetForwardRead(new Guid(ForwardId));
        if (!pnlTask.Visible || Response.RedirectLocation != null) return;
        WorkflowProcessManager mgr = ProcessManager ?? BuildWorkflowManager();
        mgr.ConditionDataSet = wfForm.ConditionDataSet;
        mgr.SetWorkflowProcessDataFields();
        string sendPanel = BuildXPDLJSONData(XPDLExpressParser.ParseActivityExp(mgr.CurrentActivity),
            ParseParticipantChoice(mgr.GetNextActivities()), false);
        if (sendPanel != null) ClientScript.RegisterStartupScript(GetType(), "xpdl", sendPanel, true);
    }

    // The answered consultations (Response activities) this task asked for, with their opinions.
    protected IEnumerable<DataRow> Replies()
    {
        if (ActivityInstanceId == Guid.Empty) return new DataRow[0];
        return WorkflowTaskManager.GetResponseActivity<List<ActivityInstance>>(ProcessInstanceId.ToString().ToUpper(), new[] { ActivityInstanceId.ToString().ToUpper() })
            .Where(a => a.ActivityStatus == (int)Belbeto.XPDL.Standard.ActivityStatus.Completed)
            .Select(a => new WorkflowTaskManager().GetOneTaskExtend(a.ActivityInstanceId).Rows[0]);
    }

    protected void btnStart_Click(object sender, EventArgs e)
    {
        WorkflowProcessManager mgr = BuildWorkflowManager();
        mgr.FormId = FormId;
        mgr.WorkflowProcessInstanceName = FormName + "-" + wfForm.ClaimTitle;
        wfForm.InitBusinessObjectData();
        new WorkflowTransaction().CreateWorkflowData(mgr, wfForm);
        Response.Redirect(string.Format("TransferForm.aspx?formid={0}&prcinstid={1}", FormId, mgr.ProcessInstanceId), false);
    }

    // The task's manager with the claim and the opinion typed in.
    private WorkflowProcessManager TaskManager()
    {
        WorkflowProcessManager mgr = BuildWorkflowManager();
        mgr.BusinessId = BusinessObjectId;
        mgr.WorkOpinion = new WorkItemOpinion { Title = txtOpinionTitle.Text, Content = txtOpinion.Text.Trim(), UserLoginId = KPMSUser.LoginId, DigitalSign = string.Empty };
        return mgr;
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        new WorkflowTransaction().SaveFormData(TaskManager(), wfForm);
        lblResult.Text = "已保存";
    }

    protected void btnSend_Click(object sender, EventArgs e)
    {
        try
        {
            WorkflowProcessManager mgr = TaskManager();
            WorkflowTransaction trans = new WorkflowTransaction();
            trans.SaveFormData(mgr, wfForm);
            if (mgr.CurrentActivity.GetExtendedAttributeValue("ActivityType") == Belbeto.XPDL.Common.ActivityType.Response.ToString())
            {
                // A consultation: the opinion saved above is the reply to the one who asked.
                WorkflowTaskManager.ResponseToSender(ProcessInstanceId.ToString().ToUpper(), ActivityInstanceId.ToString());
                Response.Redirect("TaskList.aspx", false);
                return;
            }
            mgr.ConditionDataSet = wfForm.ConditionDataSet;
            mgr.WorkflowParameter = wfForm.OutputParameter;
            mgr.SetWorkflowProcessDataFields();
            // Of the steps chosen, only those the claim as saved leads to (a chosen step skips the split's condition).
            List<string> next = mgr.GetNextActivities().Keys.Select(a => a.Id).ToList();
            XmlDocument choice = new XmlDocument();
            choice.LoadXml(HttpUtility.UrlDecode(Request.Form["xpdlChoice"]));
            Belbeto.XPDL.Standard.ParticipantChoice chosen = XPDLExpressParser.ParseParticipantChoice(choice);
            foreach (Belbeto.XPDL.Standard.Activity act in chosen.Keys.Where(a => !next.Contains(a.Id)).ToList()) chosen.Remove(act);
            if (chosen.Count == 0)
            {
                lblResult.Text = "表单数据已改变，请重新选择下一步骤。";
                return;
            }
            mgr.UserChoice = chosen;
            mgr.SetWorkflowProcessDataFields();
            trans.RunWorkflow(mgr, wfForm);
            Response.Redirect("TaskList.aspx", false);
        }
        catch (Exception ex)
        {
            lblResult.Text = HttpUtility.HtmlEncode(ex.Message);
        }
    }

    protected void btnForward_Click(object sender, EventArgs e)
    {
        User receiver = new UserFactory().CreateUserById(txtForwardTo.Text.Trim().ToUpper());
        if (receiver == null)
        {
            lblResult.Text = "用户不存在：" + HttpUtility.HtmlEncode(txtForwardTo.Text);
            return;
        }
        new WorkflowTaskManager().ForwardForm(new Users(new[] { receiver }), ProcessInstanceId, ActivityInstanceId, FormId,
            FormInstanceName, KPMSUser.UserId, KPMSUser.UserName, XPDLId);
        lblResult.Text = "已转发：" + receiver.UserName;
    }

    protected void btnFinish_Click(object sender, EventArgs e)
    {
        WorkflowProcessManager mgr = new WorkflowProcessManager(ProcessInstanceId, ActivityInstanceId) { CurrentParticipant = KPMSUser };
        mgr.ForceProcessFinish();
        Response.Redirect("TaskList.aspx", false);
    }

    protected void btnWithdraw_Click(object sender, EventArgs e)
    {
        try
        {
            new WorkflowTaskManager().RollbackTask(ProcessInstanceId, ActivityInstanceId);
        }
        catch (Belbeto.XPDL.Standard.WorkflowRollbackException ex)
        {
            lblResult.Text = HttpUtility.HtmlEncode(ex.Message);
            return;
        }
        Response.Redirect(string.Format("TransferForm.aspx?formid={0}&prcinstid={1}", FormId, ProcessInstanceId), false);
    }

    protected void btnDeliver_Click(object sender, EventArgs e)
    {
        User receiver = new UserFactory().CreateUserById(txtDeliverTo.Text.Trim().ToUpper());
        new WorkflowTaskManager().DeliverTask(ProcessInstanceId, ActivityInstanceId, receiver, txtOpinion.Text, XPDLId);
        Response.Redirect("TaskList.aspx", false);
    }

    protected void btnDeleteTask_Click(object sender, EventArgs e)
    {
        if (WorkflowTaskManager.DeleteTask(ActivityInstanceId.ToString().ToUpper())) Response.Redirect("TaskList.aspx", false);
        else lblResult.Text = "此任务不能删除";
    }

    protected void btnPress_Click(object sender, EventArgs e)
    {
        lblResult.Text = "已催办：" + string.Join("，", new WorkflowTaskManager().PressUserToDo(ProcessInstanceId, ActivityInstanceId));
    }

    // The process is marked deleted and kept in the user's recycle list (TaskList.aspx) as a tracked object.
    protected void btnDeleteProcess_Click(object sender, EventArgs e)
    {
        WorkflowProcessManager mgr = BuildWorkflowManager();
        if (ActionType == AccessLevel.ReadOnly) mgr.OpenWorkflowProcess();
        mgr.DeleteProcess(mgr.WorkflowProcess);
        ObjectTrackManager.CreateObjectTrack(new Guid(KPMSUser.UserId), ProcessInstanceId.ToString().ToUpper(), ObjectTrackType.RecycleProcess);
        Response.Redirect("TaskList.aspx", false);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <h2><%= HttpUtility.HtmlEncode(FormName) %> <%= HttpUtility.HtmlEncode(wfForm.CurrentActivityName) %></h2>
        <wf:Expense ID="wfForm" runat="server" />
        <asp:Panel ID="pnlCreate" runat="server" Visible="false">
            <asp:Button ID="btnStart" runat="server" Text="启动" OnClick="btnStart_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlTask" runat="server" Visible="false">
            <div id="xpdlSender"></div>
            <input type="hidden" id="xpdlChoice" name="xpdlChoice" />
            意见 <asp:TextBox ID="txtOpinionTitle" runat="server" Text="同意" /> <asp:TextBox ID="txtOpinion" runat="server" TextMode="MultiLine" />
            <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" />
            <asp:Button ID="btnSend" runat="server" Text="发送" OnClick="btnSend_Click" />
            转发给(登录名) <asp:TextBox ID="txtForwardTo" runat="server" />
            <asp:Button ID="btnForward" runat="server" Text="转发" OnClick="btnForward_Click" />
            <asp:Button ID="btnFinish" runat="server" Text="强制结束" OnClick="btnFinish_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlRead" runat="server" Visible="false">
            <asp:Button ID="btnWithdraw" runat="server" Text="撤回" OnClick="btnWithdraw_Click" />
        </asp:Panel>
        <% foreach (DataRow r in Replies()) { %>
            <p class="reply"><%= HttpUtility.HtmlEncode(r["ACTIVITYNAME"]) %> <%= HttpUtility.HtmlEncode(r["PARTNAME"]) %>：<%= HttpUtility.HtmlEncode(r["OPINIONCONTENT"]) %> <%= r["FINISHDATETIME"] %></p>
        <% } %>
        <asp:Panel ID="pnlTaskMore" runat="server" Visible="false">
            派发给(登录名) <asp:TextBox ID="txtDeliverTo" runat="server" />
            <asp:Button ID="btnDeliver" runat="server" Text="派发" OnClick="btnDeliver_Click" />
            <asp:Button ID="btnDeleteTask" runat="server" Text="删除任务" OnClick="btnDeleteTask_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlReadMore" runat="server" Visible="false">
            <asp:Button ID="btnPress" runat="server" Text="催办" OnClick="btnPress_Click" />
        </asp:Panel>
        <asp:Panel ID="pnlProcess" runat="server" Visible="false">
            <asp:Button ID="btnDeleteProcess" runat="server" Text="删除流程" OnClick="btnDeleteProcess_Click" />
            关注人 <span id="attention"><% if (pnlProcess.Visible) foreach (WorkflowAttention a in WorkflowAttentionManager.GetWorkflowAttentions(ProcessInstanceId)) { %><%= HttpUtility.HtmlEncode(new UserFactory().CreateUserById(new Guid(a.UserId)).UserName) %> <% } %></span>
        </asp:Panel>
        <asp:Label ID="lblResult" runat="server" />
        <input type="hidden" id="formContext" value="<%= HttpUtility.HtmlAttributeEncode(FormContext) %>" />
    </form>
</body>
</html>
