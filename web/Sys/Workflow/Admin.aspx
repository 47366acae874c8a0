<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="Belbeto.SOA" %>
<%@ Import Namespace="Belbeto.Configuration" %>
<script runat="server">
    // Workflow administration (?secid=2A..11, administrator only): the form catalogue with its business scopes
    // (?form= the ObjectId of the form edited), the alert settings of a process and form, the business rules,
    // their mappings (ObjectId: "process.transition", "trigger.Participant", ...) and the form triggers.
    protected WorkflowForm Form = new WorkflowForm();
    protected DataTable Scopes, ModuleScopes, Relations, Rules, Mappings;
    protected List<ActivityExCfg> Alerts;
    protected string AlertProcess, AlertForm;

    protected void Page_Load(object sender, EventArgs e)
    {
        AlertProcess = Request.Form["alertProcess"] ?? "ExpenseClaim";
        AlertForm = Request.Form["alertForm"] ?? "1";
        var alert = new ActivityExCfg { ProcessId = AlertProcess, FormId = AlertForm, ActivityId = Request.Form["alertActivity"] };
        if (Request.HttpMethod == "POST")
        {
            if (Request.Form["saveForm"] != null)
            {
                string objectId = string.IsNullOrEmpty(Request.Form["formObjId"]) ? Guid.NewGuid().ToString().ToUpper() : Request.Form["formObjId"];
                WorkflowForm old = WorkflowFactory.AllWorkflows.FirstOrDefault(f => string.Equals(f.ObjectId, objectId, StringComparison.OrdinalIgnoreCase))
                    ?? new WorkflowForm { FormType = "Workflow", Sort = 1, IsPublic = 1, IsXForm = 1 };
                WorkflowFactory.SaveFormInfo(Request.Form["formName"], Request.Form["formCode"], Request.Form["packageName"], Request.Form["xpdlId"], old.FormType,
                    Request.Form["formUri"], old.Sort.ToString(), old.IsPublic.ToString(), objectId, old.IsXForm.ToString(), Request.Form["moduleId"], Request.Form["scopeIds"] ?? "",
                    old.AppAcl.ToString(), old.StartMode.ToString());
                WorkflowFactory.InitWorkflows();
            }
            else if (Request.Form["setAlert"] != null)
            {
                alert.WorkTime = decimal.Parse(Request.Form["workTime"]);
                alert.PreAlert = decimal.Parse(Request.Form["preAlert"]);
                alert.Flag = (int)ActivityYjSet.工作时限预警;
                WorkflowFactory.SetAlertCfg(alert);
            }
            else if (Request.Form["resetAlert"] != null)
            {
                WorkflowFactory.ResetAlertCfg(alert);
            }
            else if (Request.Form["saveRule"] != null)
            {
                SaveRule();
            }
            else if (!string.IsNullOrEmpty(Request.Form["deleteRule"]))
            {
                new BusinessRule(new Guid(Request.Form["deleteRule"])).Delete();
                RuleFactory.ClearDict();
            }
            else if (Request.Form["saveMapping"] != null)
            {
                TriggerFactory.SaveRuleMapping(Request.Form["mapRuleId"], RuleMapping.SplitObjectId(Request.Form["mapObjectId"]));
                RuleMappingFactory.ClearDict();
            }
            else if (!string.IsNullOrEmpty(Request.Form["deleteMapping"]))
            {
                RuleMapping mapping = RuleMappingFactory.GetRuleMapping(RuleMapping.SplitObjectId(Request.Form["deleteMapping"]));
                if (mapping != null) mapping.Delete();
                RuleMappingFactory.ClearDict();
            }
            else if (Request.Form["saveTrigger"] != null)
            {
                SaveTrigger();
            }
            else if (!string.IsNullOrEmpty(Request.Form["deleteTrigger"]))
            {
                var trigger = new TriggerFeature { Id = new Guid(Request.Form["deleteTrigger"]) };
                trigger.Delete();
                TriggerFactory.RemoveTriggerCache(trigger.Id);
            }
        }
        if (!string.IsNullOrEmpty(Request["form"]))
            Form = WorkflowFactory.AllWorkflows.First(f => string.Equals(f.ObjectId, Request["form"], StringComparison.OrdinalIgnoreCase));
        Scopes = PortalDB.ExecuteDataSet(CommandType.Text, "SELECT ScopeId, ScopeName FROM WorkFlowFormScope ORDER BY Sort").Tables[0];
        ModuleScopes = WorkflowFactory.GetModuleScopes();
        Relations = WorkflowFactory.GetScopeRelations();
        Alerts = WorkflowFactory.GetAllAlertCfg(alert);
        Rules = PortalDB.ExecuteDataSet(CommandType.Text, "SELECT RuleId, RuleCode, RuleName, EventRuleType, EventRuleExp FROM PortalRule ORDER BY RuleCode").Tables[0];
        Mappings = PortalDB.ExecuteDataSet(CommandType.Text, "SELECT ObjectId, RuleId FROM PortalRuleMapping ORDER BY ObjectId").Tables[0];
    }

    // A transition rule decides on a value the SQL reads (@BizId is the business id); a participant rule's SQL
    // selects user ids.
    private void SaveRule()
    {
        bool create = string.IsNullOrEmpty(Request.Form["ruleId"]);
        var rule = new BusinessRule(create ? Guid.NewGuid() : new Guid(Request.Form["ruleId"]))
        {
            RuleCode = Request.Form["ruleCode"],
            RuleName = Request.Form["ruleName"],
            EventRuleType = (EventRuleType)Enum.Parse(typeof(EventRuleType), Request.Form["ruleType"]),
        };
        rule.EventRuleExp = new EventRuleExp
        {
            Expression = rule.EventRuleType == EventRuleType.ParticipantEvent ? (object)new ParticipantRuleExp { Sql = Request.Form["ruleSql"] }
                : new TransitionRuleExp { Sql = Request.Form["ruleSql"], Expression = Request.Form["ruleExpression"] }
        };
        if (create) rule.Create(); else rule.Update();
        RuleFactory.ClearDict();
    }

    // A trigger forwards the form to readers (its participant rule, mapped to "triggerId.Participant") when the
    // form's process enters the activity given.
    private void SaveTrigger()
    {
        if (!TriggerFactory.CheckCode(Guid.Empty.ToString(), Request.Form["triggerCode"]))
            throw new Exception(string.Format("已存在触发器编号“{0}”。", Request.Form["triggerCode"]));
        var trigger = new TriggerFeature
        {
            Id = Guid.NewGuid(),
            TriggerCode = Request.Form["triggerCode"],
            TriggerName = Request.Form["triggerName"],
            FeatureType = TriggerFeature.SOAFeatureType.ForwardForm,
            FeatureObjectType = FeatureObjectType.Workflow,
            FeatureObjectId = Request.Form["triggerForm"],
            TriggerParam = Request.Form["triggerActivity"],
            Flag = 1,
            Feature = new ForwardFormFeature(),
        };
        trigger.Create();
        TriggerFactory.AddTriggerCache(trigger);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /></head>
<body>
    <form id="form1" runat="server">
        <h3>表单定义</h3>
        <table id="forms">
        <% foreach (WorkflowForm f in WorkflowFactory.AllWorkflows) { %>
            <tr><td><a href="Admin.aspx?secid=<%= HttpUtility.UrlEncode(Request["secid"]) %>&amp;form=<%= f.ObjectId %>"><%= HttpUtility.HtmlEncode(f.FormName) %></a></td>
                <td><%= HttpUtility.HtmlEncode(f.FormCode) %></td><td><%= HttpUtility.HtmlEncode(f.PackageName) %></td><td><%= HttpUtility.HtmlEncode(f.XPDLID) %></td>
                <td><% foreach (DataRow s in Scopes.Rows) if (WorkflowFactory.CheckInScope(f.ObjectId, Convert.ToString(s["ScopeId"]), Relations)) { %><%= HttpUtility.HtmlEncode(s["ScopeName"]) %> <% } %></td></tr>
        <% } %>
        </table>
        <p>
            <input type="hidden" name="formObjId" value="<%= Form.ObjectId %>" />
            <input name="formName" placeholder="名称" value="<%= HttpUtility.HtmlAttributeEncode(Form.FormName) %>" />
            <input name="formCode" placeholder="编号" value="<%= HttpUtility.HtmlAttributeEncode(Form.FormCode) %>" />
            <input name="packageName" placeholder="流程包" value="<%= HttpUtility.HtmlAttributeEncode(Form.PackageName) %>" />
            <input name="xpdlId" placeholder="流程" value="<%= HttpUtility.HtmlAttributeEncode(Form.XPDLID) %>" />
            <input name="formUri" placeholder="地址" value="<%= HttpUtility.HtmlAttributeEncode(Form.FormURI) %>" />
            <input name="moduleId" placeholder="模块Id" value="<%= HttpUtility.HtmlAttributeEncode(Form.ModuleId) %>" />
            <% foreach (DataRow s in Scopes.Rows) { %>
            <label><input type="checkbox" name="scopeIds" value="<%= s["ScopeId"] %>" <%= Form.ObjectId != null && WorkflowFactory.CheckInScope(Form.ObjectId, Convert.ToString(s["ScopeId"]), Relations) ? "checked" : "" %> /><%= HttpUtility.HtmlEncode(s["ScopeName"]) %></label>
            <% } %>
            <button name="saveForm" value="1">保存表单</button>
        </p>
        <h3>业务范围</h3>
        <ul id="scopes">
        <% foreach (DataRow m in ModuleScopes.DefaultView.ToTable(true, "ModuleId", "Label").Rows) { %>
            <li><%= m["ModuleId"] %> <%= HttpUtility.HtmlEncode(m["Label"]) %>:
                <% foreach (Belbeto.SOA.Workflow.FormScope s in WorkflowFactory.GetScopes(Convert.ToString(m["ModuleId"]), Convert.ToString(m["Label"]), ModuleScopes)) { %><%= HttpUtility.HtmlEncode(s.ScopeName) %> <% } %></li>
        <% } %>
        </ul>
        <h3>预警设置</h3>
        <p>
            <input name="alertProcess" value="<%= HttpUtility.HtmlAttributeEncode(AlertProcess) %>" /> <input name="alertForm" value="<%= HttpUtility.HtmlAttributeEncode(AlertForm) %>" />
            <input name="alertActivity" placeholder="环节" /> <input name="workTime" placeholder="时限" /> <input name="preAlert" placeholder="预警" />
            <button name="setAlert" value="1">设置</button> <button name="resetAlert" value="1">刷新缓存</button>
        </p>
        <table id="alerts">
        <% foreach (ActivityExCfg a in Alerts) { %><tr><td><%= HttpUtility.HtmlEncode(a.ActivityId) %></td><td><%= a.WorkTime %></td><td><%= a.PreAlert %></td></tr><% } %>
        </table>
        <h3>规则</h3>
        <table id="rules">
        <% foreach (DataRow r in Rules.Rows) { %>
            <tr><td><%= r["RuleId"] %></td><td><%= HttpUtility.HtmlEncode(r["RuleCode"]) %></td><td><%= HttpUtility.HtmlEncode(r["RuleName"]) %></td><td><%= r["EventRuleType"] %></td>
                <td><%= HttpUtility.HtmlEncode(r["EventRuleExp"]) %></td><td><button name="deleteRule" value="<%= r["RuleId"] %>">删除</button></td></tr>
        <% } %>
        </table>
        <p>
            <input name="ruleId" placeholder="规则Id(修改时)" /> <input name="ruleCode" placeholder="编号" /> <input name="ruleName" placeholder="名称" />
            <select name="ruleType"><option value="TransitionEvent">迁移判断规则</option><option value="ParticipantEvent">处理人解析规则</option></select>
            <input name="ruleSql" placeholder="SQL" size="60" /> <input name="ruleExpression" placeholder="条件" />
            <button name="saveRule" value="1">保存规则</button>
        </p>
        <h3>规则映射</h3>
        <table id="mappings">
        <% foreach (DataRow r in Mappings.Rows) { %>
            <tr><td><%= HttpUtility.HtmlEncode(r["ObjectId"]) %></td><td><%= r["RuleId"] %></td><td><button name="deleteMapping" value="<%= HttpUtility.HtmlAttributeEncode(Convert.ToString(r["ObjectId"])) %>">删除</button></td></tr>
        <% } %>
        </table>
        <p>
            <input name="mapObjectId" placeholder="对象(流程.迁移)" /> <input name="mapRuleId" placeholder="规则Id" />
            <button name="saveMapping" value="1">保存映射</button>
        </p>
        <h3>触发器</h3>
        <table id="triggers">
        <% foreach (TriggerFeature t in TriggerFactory.AllTriggers) { %>
            <tr><td><%= t.Id.ToString().ToUpper() %></td><td><%= HttpUtility.HtmlEncode(t.TriggerCode) %></td><td><%= HttpUtility.HtmlEncode(t.TriggerName) %></td><td><%= t.FeatureType %></td>
                <td><%= HttpUtility.HtmlEncode(t.FeatureObjectId) %></td><td><%= HttpUtility.HtmlEncode(t.TriggerParam) %></td><td><button name="deleteTrigger" value="<%= t.Id %>">删除</button></td></tr>
        <% } %>
        </table>
        <p>
            <input name="triggerCode" placeholder="编号" /> <input name="triggerName" placeholder="名称" />
            <select name="triggerForm"><% foreach (WorkflowForm f in WorkflowFactory.AllWorkflows) { %><option value="<%= f.ObjectId %>"><%= HttpUtility.HtmlEncode(f.FormName) %></option><% } %></select>
            <input name="triggerActivity" placeholder="进入环节" />
            <button name="saveTrigger" value="1">保存传阅触发器</button>
        </p>
    </form>
</body>
</html>
