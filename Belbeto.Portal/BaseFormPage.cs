/*
 * Base page for workflow forms. It resolves form, process and activity identity from the query
 * string, ViewState or the registered workflow definitions, and works out the user's access level.
 * It then builds a WorkflowProcessManager that is wired to the embedded form control's events.
 * Identity getters prefer request parameters over ViewState, and several cache their first result
 * in private fields for the life of the page instance. BuildWorkflowManager reads ActionType to
 * choose how the manager is opened, and BuildFormContext serializes the resolved identity into
 * ViewState. ParseParticipantChoice, BuildXPDLJSONData and CheckAutoExecute turn routing choices
 * into data for the client sending panel, or test whether the current activity is set to run
 * automatically.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Script.Serialization;
using Belbeto.Portal;
using Belbeto.Portal.ACL;
using Belbeto.Organization.Standard;
using Belbeto.SOA;
using Belbeto.SOA.Workflow;
using Belbeto.XPDL.Common;
using static Belbeto.XPDL.Common.WorkflowData;
using Belbeto.XPDL.Standard;
using Belbeto.SqlDialect;
using Newtonsoft.Json;
using Belbeto.Configuration;

/********************************************************
 *                                                      *
 *                  工作流表单基类                      *
 *                                                      *
 ********************************************************/
namespace Belbeto.Portal
{
    /// <summary>
    /// 工作流表单基类
    /// </summary>
    public class BaseFormPage : BaseBusinessPage, Belbeto.Portal.UI.ILinkedControl
    {
        /// <summary>
        /// May be null. CurrentActivityName then returns empty and no process events are attached,
        /// but CurrentActivityId dereferences it unconditionally.
        /// </summary>
        protected BaseWorkflowForm WFFormControl;
        /// <summary>
        /// Holds the last value parsed from ViewState and stays Guid.Empty until one is found.
        /// </summary>
        private Guid processInstanceId;
        private Guid activityInstanceId;
        /// <summary>
        /// Filled lazily by FormDefinition from the registered workflows.
        /// </summary>
        public WorkflowForm formDefinition = null;
        /// <summary>
        /// Empty means not yet resolved. A resolution that yields null is never retried, because
        /// null does not equal string.Empty.
        /// </summary>
        protected string packageName = String.Empty;
        protected string xpdlId = String.Empty;
        private string formId = String.Empty;
        /// <summary>
        /// The three placeholders receive the serialized activity list, the index-aligned
        /// participant lists and the current activity. Two client calls then initialize and bind
        /// them.
        /// </summary>
        private const string XPDLSenderFormat = "var xpdlActs={0};var xpdlParts={1};var xpdlCur={2};initXpdlAct();bindActClick();"; //初始化XPDL路由数据脚本对象
        /// <summary>
        /// Loaded once per page instance by DtConsgin.
        /// </summary>
        private DataTable dtConsgin = null; //有效委派记录


        /// <summary>
        /// 工作流管理器
        /// </summary>
        protected WorkflowProcessManager ProcessManager
        {
            get;
            set;
        }
        /// <summary>
        /// 主机BaseURI
        /// </summary>
        protected string FormBaseURI
        {
            get
            {
                return WebAppPath;
            }
        }
        /// <summary>
        /// 获得当前活动的名称
        /// </summary>
        protected string CurrentActivityName
        {
            get
            {
                if (WFFormControl != null)
                    return WFFormControl.CurrentActivityName;
                return string.Empty;
            }
        }

        /// <summary>
        /// 表单上下文信息
        /// </summary>
        protected string FormContext
        {
            set
            {
                // Holds the JSON written by BuildFormContext, so the context survives postbacks.
                ViewState["FrmCxt"] = value;
            }
            get
            {
                return Convert.ToString(ViewState["FrmCxt"]);
            }
        }

        /// <summary>
        /// 获得当前活动的ID
        /// </summary>
        protected string CurrentActivityId
        {
            get
            {
                // Throws if WFFormControl has not been assigned.
                return WFFormControl.CurrentActivityId;
            }
        }

        /// <summary>
        /// 当前单据的名称
        /// </summary>
        protected string FormInstanceName
        {
            get
            {
                // ToString on a missing ViewState entry throws, so the setter must run before the
                // first read. FormName avoids this through Convert.ToString and returns empty.
                return this.ViewState["formInstName"].ToString();

            }
            set
            {
                this.ViewState["formInstName"] = value;
            }
        }
        /// <summary>
        /// 单据类型名称
        /// </summary>
        protected string FormName
        {
            get
            {
                return Convert.ToString(ViewState["formName"]);
            }
            set
            {
                ViewState["formName"] = value;
            }
        }
        /// <summary>
        /// 单据URI
        /// </summary>
        public string FormURI
        {
            get
            {
                // Same rule as FormInstanceName: a read before any set throws.
                return this.ViewState["formUri"].ToString();
            }
            set
            {
                this.ViewState["formUri"] = value;
            }
        }
        /// <summary>
        /// 单据ID
        /// </summary>
        public string FormObjectId
        {
            get
            {
                // Same rule: a read before any set throws. BuildFormContext reads it, so it must
                // be set first.
                return this.ViewState["formObjId"].ToString();
            }
            set
            {
                this.ViewState["formObjId"] = value;
            }
        }

        /// <summary>
        /// 流程实例主键
        /// </summary>
        public Guid ProcessInstanceId
        {
            set
            {
                this.ViewState["ProcessInstanceId"] = value;
            }
            // The query value "prcinstid" wins over ViewState. Only the ViewState value is copied
            // into the backing field, and with neither present the field's previous value is
            // returned. Malformed text makes new Guid throw FormatException.
            get
            {
                //从浏览器URL中获取流程实例ID
                if (!String.IsNullOrEmpty(Request["prcinstid"]))
                    return new Guid(Request["prcinstid"]);
                else if (!String.IsNullOrEmpty(Convert.ToString(ViewState["ProcessInstanceId"])))
                    processInstanceId = new Guid(Convert.ToString(ViewState["ProcessInstanceId"]));
                return processInstanceId;
            }
        }
        /// <summary>
        /// 活动实例主键
        /// </summary>
        public Guid ActivityInstanceId
        {
            set
            {
                this.ViewState["ActivityInstanceId"] = value;
            }
            // Same precedence as ProcessInstanceId, using "actinstid". ViewState holds a Guid,
            // which is round-tripped through its string form.
            get
            {
                //从浏览器URL中获取活动实例ID
                if (!String.IsNullOrEmpty(Request["actinstid"]))
                    return new Guid(Request["actinstid"]);
                else if (!String.IsNullOrEmpty(Convert.ToString(ViewState["ActivityInstanceId"])))
                    activityInstanceId = new Guid(Convert.ToString(ViewState["ActivityInstanceId"]));
                return activityInstanceId;
            }
        }

        /// <summary>
        /// 传阅流程实例ID
        /// </summary>
        public string ForwardId
        {
            get
            {
                // Null when the request carries no "forwardid".
                return Request["forwardid"];
            }
        }

        public WorkflowForm FormDefinition
        {
            get
            {
                // FormID is matched case-insensitively and the match is cached. A miss leaves the
                // field null, so the search repeats on the next read.
                if (formDefinition == null && !String.IsNullOrEmpty(FormId))
                    formDefinition = WorkflowFactory.AllWorkflows.FirstOrDefault(w => String.Compare(w.FormID, FormId, true) == 0);
                return formDefinition;
            }
        }
        public int StartMode
        {
            get
            {
                // Returns 0 when no definition matches FormId.
                if (FormDefinition != null)
                    return FormDefinition.StartMode;
                return 0;
            }
        }
        /// <summary>
        /// 在线打开原程待办事项时获取流程包详细信息
        /// </summary>
        public string PackageName
        {
            get
            {
                // Example: with no "packageName" parameter and no definition, packageName becomes
                // null and stays null for the rest of the request.
                if (packageName == string.Empty)
                {
                    packageName = Request["packageName"];
                    if (string.IsNullOrEmpty(packageName))
                    {
                        if (FormDefinition != null)
                            packageName = FormDefinition.PackageName;
                    }
                }
                return packageName;
            }
        }
        /// <summary>
        /// 在线打开原程待办事项时获取流程定义详细信息
        /// </summary>
        public string XPDLId
        {
            get
            {
                // Uses IsNullOrEmpty, so an unresolved value is looked up again on each read. A
                // value assigned through the setter skips the lookup.
                if (String.IsNullOrEmpty(xpdlId))
                {
                    xpdlId = Request["xpdlId"];
                    if (string.IsNullOrEmpty(xpdlId))
                    {
                        if (FormDefinition != null)
                            xpdlId = FormDefinition.XPDLID;
                    }
                }
                return xpdlId;
            }
            set
            {
                xpdlId = value;
            }
        }

        /// <summary>
        /// 加载中心启动的时候获取表单数据
        /// </summary>
        public string FormId
        {
            get
            {
                // Taken only from the "formid" parameter unless the setter assigned it.
                // FormDefinition depends on it.
                if (String.IsNullOrEmpty(formId))
                    formId = Request["formid"];
                return formId;
            }
            set
            {
                formId = value;
            }
        }

        /// <summary>
        /// 获取有效委派
        /// </summary>
        public DataTable DtConsgin(string userId)
        {
            // Cached for the first userId only. A later call with a different userId still returns
            // the first table.
            if (dtConsgin == null)
            {
                WorkflowTaskManager mgr = new WorkflowTaskManager();
                dtConsgin = mgr.GetActiveConsign(userId);
            }
            return dtConsgin;
        }


        /// <summary>
        /// 取用户操作权限
        /// </summary>
        public override AccessLevel ActionType
        {
            // Starts from the base class's level taken from the URL. Administrators, the login
            // SYSADMIN (case-insensitive), or WfFormEncryptOn switched off keep that level
            // unchanged.
            get
            {
                //取URL上的权限
                AccessLevel nLv = base.ActionType;
                
            
               
                if (!this.KPMSUser.IsAdmin && String.Compare(this.KPMSUser.LoginId, "SYSADMIN", true) != 0 && AppConfig.Instance.WfFormEncryptOn) //超级用户有读写权限
                {
                    string participantId = KPMSUser.Id;
                    // Create and ReadOnly pass through. Any other level is replaced by decrypting
                    // the "actiontype" parameter against the current user's id.
                    if (nLv != AccessLevel.Create && nLv != AccessLevel.ReadOnly) //新建和浏览模式不需要验证
                    {
                        try
                        {
                            nLv = QueryHelper.DecryptActionTypeParam(Request["actiontype"], participantId);
                            // None means the parameter was not issued for this user. The user may
                            // still act as deputy or delegate for the activity's participant, and
                            // then decryption is retried with that participant's id.
                            if (nLv == AccessLevel.None)
                            {
                                //先验证是否为代办人身份
                                WorkflowProcessManager mgr = new WorkflowProcessManager(ProcessInstanceId, ActivityInstanceId);
                                mgr.SetWorkflowProcessData();
                                ProcessActivityInstanceRow pt = mgr.WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(System.Convert.ToString(ActivityInstanceId));
                                if (pt != null)
                                {
                                    string deputyId = string.Empty;
                                    try
                                    {
                                        deputyId = pt.DeputyId;
                                    }
                                    catch (Exception)
                                    { //可能没有相应字段,不做处理
                                    }
                                    // A deputy match is checked first. Otherwise an active
                                    // delegation from the participant must name this form and this
                                    // user as ConsignUserId, with single quotes doubled so both
                                    // values stay literal in the DataTable filter.
                                    if (String.Compare(participantId, deputyId) == 0)
                                    {
                                        participantId = pt.PartId;
                                    }
                                    else if (DtConsgin(pt.PartId).Select(string.Format("FORMID='{0}' AND ConsignUserId='{1}'", Convert.ToString(FormId).Replace("'", "''"), Convert.ToString(KPMSUser.Id).Replace("'", "''"))).Length > 0)
                                    {
                                        participantId = pt.PartId;
                                    }
                                }
                                nLv = QueryHelper.DecryptActionTypeParam(Request["actiontype"], participantId);
                            }
                        }
                        catch (Exception)
                        {
                            // Any exception in loading, GUID parsing or decryption counts as None,
                            // which then becomes ReadOnly.
                            nLv = AccessLevel.None;
                        }
                        if (nLv == AccessLevel.None)
                            nLv = AccessLevel.ReadOnly; //参数不是发给当前用户(或其委托人)的：只读
                    }
                }
                return nLv;
            }
        }
        #region Functions
        /// <summary>
        /// 生成上下文参数
        /// </summary>
        protected void BuildFormContext(WorkflowProcessManager mgr)
        {
            JSONWfFormContext context = null;
            string currentPartName = null;
            string currentPartId = null;
            string currentActName = null;
            // The parent fields are filled only when the current activity has a parent instance id
            // and that row exists in the process's activity table. Otherwise they serialize as
            // null.
            if (mgr.CurrentActivityData != null && !mgr.CurrentActivityData.IsParentInstanceIdNull())
            {
                ProcessActivityInstanceRow row = mgr.WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(mgr.CurrentActivityData.ParentInstanceId);
                if (row != null)
                {
                    currentPartName = row.PartName;
                    currentPartId = row.PartId;
                    currentActName = row.ActivityName;
                }
            }
            // Needs WFFormControl for CurrentActivityId and a prior FormObjectId and FormURI set,
            // or these reads throw.
            context = new JSONWfFormContext()
            {
                actId = CurrentActivityId,
                actName = CurrentActivityName,
                actInstId = ActivityInstanceId.ToString(),
                parentPartId = currentPartId,
                parentPartName = currentPartName,
                parentActName = currentActName,
                formId = FormId,
                formObjId = FormObjectId,
                formTitle = Title,
                formUri = FormURI,
                packName = PackageName,
                prcInstId = ProcessInstanceId.ToString(),
                xpdlId = XPDLId
            };
            
            FormContext = JsonConvert.SerializeObject(context);
        }

        /// <summary>
        /// 解析参与者去向数据
        /// </summary>
        /// <param name="choice">参与者去向字典</param>
        protected ParticipantChoiceExp ParseParticipantChoice(ParticipantChoice choice)
        {
            // Output keys stay in the same order as the choice dictionary's enumeration. Each key
            // holds one activity expression and the expressions for its participants.
            ParticipantChoiceExp partExps = new ParticipantChoiceExp();
            foreach (var item in choice)
            {
                ActivityExp actExp = XPDLExpressParser.ParseActivityExp(item.Key); //解析XPDL活动表达式
                actExp.LocalizedNames = item.Key.GetExtendedAttributeValue("LocalizedNames");
                actExp.PartLocalizedNames = item.Key.Participant.GetExtendedAttributeValue("LocalizedNames");
               

                List<ParticipantExp> partExp = new List<ParticipantExp>(item.Value.Count);
                foreach (Participant part in item.Value)
                {
                    ParticipantExp pe = new ParticipantExp();
                    // The id joins the participant id and group code with a pipe. For example, id
                    // "u1" in group "g2" gives "u1|g2".
                    pe.Id = part.Id + "|" + part.GroupCode;
                    pe.Name = part.Name;
                    pe.OrgId = part.OwnerOrgId;
                    pe.OrgName = part.OwnerOrgName;
                    pe.GroupCode = part.GroupCode;
                    pe.PosUnitId = part.PosUnitId;
                    pe.Role = Convert.ToString(part.GetExtendedAttributeValue("RoleName"));
                    pe.Type = part.Type;
                    // Only changes the expression when the current language contains "en".
                    PartOrgRoleLocalized(pe);
                    partExp.Add(pe);
                }
                partExps.Add(actExp, partExp);
               
            }
            return partExps;
        }
        /// <summary>
        /// 根据参数构建中心发送面板数据
        /// </summary>
        /// <param name="currentActivity">当前活动数据对象</param>
        /// <param name="choices">选择路由字典</param>
        /// <returns>Json格式处理过的发送数据</returns>
        protected string BuildXPDLJSONData(ActivityExp currentActivity, ParticipantChoiceExp choices, bool isBack)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            List<ActivityExp> acts = new List<ActivityExp>(); 
            List<List<ParticipantExp>> parts = new List<List<ParticipantExp>>();

            foreach (var item in choices)
            {
                
               
                if (isBack)
                {
                    // A return excludes end activities and normal routes, keeping every other
                    // orientation. A forward send keeps only normal routes.
                    if (item.Key.ActType == ActivityType.End.ToString())
                        continue; //退回排除结束活动
                    if (Convert.ToString(item.Key.Orientation) == TransitionOrientation.Normal.ToString())
                        continue; //退回中心显示除普通路由外的所有路由(惰性路由等有自动派发的可以路由)
                }
                else
                {
                    if (Convert.ToString(item.Key.Orientation) != TransitionOrientation.Normal.ToString())
                        continue; //正常流程除普通路由外的路由不显示
                }
                acts.Add(item.Key);
                parts.Add(item.Value);

            }
            // Null tells the caller there are no routes to show, rather than returning a script
            // with empty arrays.
            if (acts.Count == 0)
            {
                return null;
            }
            // acts and parts are appended in the same iteration, so parts[i] lists the
            // participants of acts[i] on the client.
            return String.Format(XPDLSenderFormat, js.Serialize(acts), js.Serialize(parts), js.Serialize(currentActivity));            
        }

        /// <summary>
        /// 验证是否自动完成当前活动(自动执行当前活动)
        /// </summary>
        protected bool CheckAutoExecute(Activity currentActivity, ParticipantChoice choice)
        {
            if (currentActivity.ExecuteResponseMode != ExecuteResponseMode.Automatic.ToString())
                return false; //非自动执行的活动

            // Rejects at the first route that is Inward or Outward or has no participants. With
            // more than one route, Manual or Multiple choice mode also rejects. An empty choice
            // passes and returns true.
            foreach (var item in choice)
            {
                if (item.Key.Orientation == TransitionOrientation.Inward || item.Key.Orientation == TransitionOrientation.Outward)
                    return false; //有非普通转移路由的活动
                if (item.Value.Count == 0)
                    return false; //未选择任何参与者的活动
                if (choice.Count > 1)
                {
                    //当前活动是非自动选择或自动选择多个转移路径
                    if (currentActivity.ChoiceMode == UserChoiceMode.Manual || currentActivity.ChoiceMode == UserChoiceMode.Multiple)
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 验证传阅表单是否完成(完成时删除)
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        protected string DeleteProcessedItem(string itemId, string statusStr)
        {

            try
            {
                
                // statusStr must be an integer ActivityStatus value and itemId a GUID. Parse
                // failures and any exception from SetProcessItemStatus return "False", and success
                // returns "True".
                ActivityStatus status = (ActivityStatus)(int.Parse(statusStr));
                WorkflowTaskManager.SetProcessItemStatus(new Guid(itemId), status);
            }
            catch
            {
                return Boolean.FalseString;
            }

            return Boolean.TrueString;
        }

        /// <summary>
        /// 构造工作流管理器
        /// </summary>
        /// <returns></returns>
        protected WorkflowProcessManager BuildWorkflowManager()
        {
            WorkflowProcessManager mgr = null;

            // ActionType is recomputed on each comparison here, repeating any decryption. It must
            // resolve to Create, ReadWrite or ReadOnly, because mgr is dereferenced right after
            // this chain.
            if (ActionType == AccessLevel.Create)
            {
                // Create builds from the package and XPDL definition rather than from an existing
                // instance.
                mgr = new WorkflowProcessManager(PackageName, XPDLId);
            }
            else if (ActionType == AccessLevel.ReadWrite)
            {
                // ReadWrite and ReadOnly both target the existing process and activity instance
                // but load it through different manager methods.
                mgr = new WorkflowProcessManager(ProcessInstanceId, ActivityInstanceId);
                mgr.OpenWorkflowProcess();
            }
            else if (ActionType == AccessLevel.ReadOnly)
            {
                mgr = new WorkflowProcessManager(ProcessInstanceId, ActivityInstanceId);
                mgr.SetWorkflowProcessData();
            }
            // The current user becomes the participant in every branch.
            mgr.CurrentParticipant = this.KPMSUser; //切换当前参与者
            mgr.FormId = FormId;
            if (WFFormControl != null)
            {
                //表单的流程事件
                WFFormControl.ProcessManager = mgr;
                // The lambda adapts the manager's out-parameter delegate to ConditionEval's return
                // value. The handlers are attached to this new manager only.
                mgr.OnConditionEval += (WorkflowProcess process, Transition transition, out bool result) => result = WFFormControl.ConditionEval(process, transition);
                mgr.OnActivityCanEnd += WFFormControl.CanEndActivity;
                mgr.OnReceiveActivity += WFFormControl.ReceiveActivity;
                mgr.OnActivityExecute += WFFormControl.ExecuteActivity;
                mgr.WorkflowEnd += WFFormControl.WorkflowEnd;
            }
            return mgr;
        }

        /// <summary>
        /// 表单控件取用的流程实例ID、活动实例ID、审批结果(无)与单据ID
        /// </summary>
        public List<object> LinkedValue
        {
            get
            {
                // Fixed order: process instance, activity instance, a null slot for the approval
                // result, then the raw ViewState form id, which is null if it was never set.
                return new List<object> { ProcessInstanceId, ActivityInstanceId, null, ViewState["formObjId"] };
            }
        }

        /// <summary>
        /// 路由参与者信息本地化
        /// </summary>
        private void PartOrgRoleLocalized(ParticipantExp partExp)
        {
            // Any language code containing "en" triggers English lookups. The org name, role and
            // participant name are each used directly as resource keys.
            if (CurrentLanguage != null && CurrentLanguage.Contains("en"))
            {
                partExp.LocalizedOrgName = Convert.ToString(ResourceHelper.GetResValueByLangKey(ResType.EN, partExp.OrgName));
                partExp.LocalizedRole = Convert.ToString(ResourceHelper.GetResValueByLangKey(ResType.EN, partExp.Role));
                partExp.LocalizedNames = Convert.ToString(ResourceHelper.GetResValueByLangKey(ResType.EN, partExp.Name));
            }
        }
        #endregion
    }
}
