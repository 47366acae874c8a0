<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Belbeto.Portal" %>
<%@ Import Namespace="Belbeto.Portal.ACL" %>
<%@ Import Namespace="Belbeto.SOA" %>
<script runat="server">
    // Opens process instance ?prcinstid= of form ?formid= (BasePage.OpenWorkflow): the user's open task in it, or one
    // of a user who consigned the form to this user, for work (actiontype 3), else the user's last activity, or the
    // instance's last one, read only (actiontype 1). With AppConfig.WfFormEncryptOn the action type is encrypted for
    // the task's participant (QueryHelper), as BaseFormPage.ActionType reads it.
    protected string Message;

    protected void Page_Load(object sender, EventArgs e)
    {
        Guid prcInstId = Guid.Empty;
        WorkflowForm form = WorkflowFactory.AllWorkflows.FirstOrDefault(f => f.FormID == Request["formid"]);
        DataRow[] acts = form != null && Guid.TryParse(Request["prcinstid"], out prcInstId)
            ? new WorkflowTaskManager().GetProcessTracking(prcInstId).Rows.Cast<DataRow>().ToArray() : new DataRow[0];
        if (acts.Length == 0)
        {
            Message = "流程实例不存在。";
            return;
        }
        string[] consignors = new WorkflowTaskManager().GetConsignToMeList(KPMSUser.UserId).Rows.Cast<DataRow>()
            .Where(r => Convert.ToString(r["FORMID"]) == form.FormID).Select(r => Convert.ToString(r["USERID"])).ToArray();
        Func<DataRow, bool> isOpen = r => Convert.ToInt32(r["ACTIVITYSTATUS"]) == (int)Belbeto.XPDL.Standard.ActivityStatus.Open_not_running
            || Convert.ToInt32(r["ACTIVITYSTATUS"]) == (int)Belbeto.XPDL.Standard.ActivityStatus.Open_running;
        DataRow[] mine = acts.Where(r => string.Equals(Convert.ToString(r["PARTID"]), KPMSUser.UserId, StringComparison.OrdinalIgnoreCase)).ToArray();
        DataRow open = mine.LastOrDefault(isOpen)
            ?? acts.LastOrDefault(r => isOpen(r) && consignors.Contains(Convert.ToString(r["PARTID"]), StringComparer.OrdinalIgnoreCase));
        DataRow act = open ?? mine.LastOrDefault() ?? acts.Last();
        AccessLevel level = open != null ? AccessLevel.ReadWrite : AccessLevel.ReadOnly;
        string actionType = ((int)level).ToString();
        if (AppConfig.Instance.WfFormEncryptOn && !KPMSUser.IsAdmin && String.Compare(KPMSUser.LoginId, "SYSADMIN", true) != 0)
            actionType = HttpUtility.UrlEncode(QueryHelper.EncryptActionTypeParam(level, open != null ? Convert.ToString(open["PARTID"]) : KPMSUser.UserId));
        string bizId = WorkflowProcessManager.GetProcessInstanceData(prcInstId.ToString()).BusinessId;
        Response.Redirect(string.Format("FormDetail.aspx?formid={0}&prcinstid={1}&actinstid={2}&actiontype={3}&bizId={4}&ver={5}|{6}", form.FormID, prcInstId,
            act["ACTIVITYINSTANCEID"], actionType, bizId, form.PrimaryVersion, form.MinorVersion)
            + (string.IsNullOrEmpty(Request["forwardid"]) ? "" : "&forwardid=" + HttpUtility.UrlEncode(Request["forwardid"])), false);
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /></head>
<body><%= Message %></body>
</html>
