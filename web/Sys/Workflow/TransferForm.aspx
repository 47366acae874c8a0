<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Belbeto.Portal.ACL" %>
<%@ Import Namespace="Belbeto.SOA" %>
<script runat="server">
    // Opens process instance ?prcinstid= of form ?formid= (BasePage.OpenWorkflow): the user's open task in it
    // for work (actiontype 3), else the user's last activity, or the instance's last one, read only (actiontype 1).
    protected void Page_Load(object sender, EventArgs e)
    {
        Guid prcInstId = new Guid(Request["prcinstid"]);
        WorkflowForm form = WorkflowFactory.AllWorkflows.First(f => f.FormID == Request["formid"]);
        DataRow[] acts = new WorkflowTaskManager().GetProcessTracking(prcInstId).Rows.Cast<DataRow>().ToArray();
        DataRow[] mine = acts.Where(r => string.Equals(Convert.ToString(r["PARTID"]), KPMSUser.UserId, StringComparison.OrdinalIgnoreCase)).ToArray();
        DataRow open = mine.LastOrDefault(r => Convert.ToInt32(r["ACTIVITYSTATUS"]) == (int)Belbeto.XPDL.Standard.ActivityStatus.Open_not_running
            || Convert.ToInt32(r["ACTIVITYSTATUS"]) == (int)Belbeto.XPDL.Standard.ActivityStatus.Open_running);
        DataRow act = open ?? mine.LastOrDefault() ?? acts.Last();
        string bizId = WorkflowProcessManager.GetProcessInstanceData(prcInstId.ToString()).BusinessId;
        Response.Redirect(string.Format("FormDetail.aspx?formid={0}&prcinstid={1}&actinstid={2}&actiontype={3}&bizId={4}&ver={5}|{6}", form.FormID, prcInstId,
            act["ACTIVITYINSTANCEID"], (int)(open != null ? AccessLevel.ReadWrite : AccessLevel.ReadOnly), bizId, form.PrimaryVersion, form.MinorVersion)
            + (string.IsNullOrEmpty(Request["forwardid"]) ? "" : "&forwardid=" + HttpUtility.UrlEncode(Request["forwardid"])), false);
    }
</script>
