/*
 * Base control for workflow forms hosted in a business form page. Most state either lives in view
 * state (current activity, participant, actual task user) or is forwarded to the host
 * BaseFormPage. The process and activity instance ids come from fixed positions in the page's
 * ILinkedControl values unless set directly. The workflow hooks are virtual and mostly empty here:
 * ConditionEval runs a plugin and WorkflowEnd flags business rows. Load and save go through the
 * host page, with event handlers attached only for that call. Deletion and WorkflowEnd build SQL
 * from the table-to-condition map in BusinessObjectData, and all of it runs on GlobalTransaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Configuration;
using Belbeto.Framework;
using Belbeto.Organization.Standard;
using Belbeto.Portal.ACL;
using Belbeto.Portal.BDM;
using Belbeto.SOA;
using Belbeto.Portal.UI;
using Belbeto.Portal.UI.Controls;
using Belbeto.XPDL.Common;
using static Belbeto.XPDL.Common.WorkflowData;
using Belbeto.XPDL.Standard;
using Belbeto.Portal.BDM.Model;
using System.Web.UI;
using System.Web.UI.WebControls;
using Belbeto.SqlDialect;

namespace Belbeto.Portal
{
    #region IDesigePage Interface
    /// <summary>
    /// 业务对象的设计页面，用于表单定义使用
    /// </summary>
    public interface IDesignPage
    {
        /// <summary>
        /// 设计
        /// </summary>
        /// <param name="isDesign">true设计阶段</param>
        void Init(bool isDesign);
    }

    #endregion

    /// <summary>
    /// 表单页面的基类
    /// </summary>
    public class BaseWorkflowForm : BaseControl, IBusinessObject, ITransactionObject, IObjectSecurity, IWorkflowParameter
    {
        /// <summary>
        /// 表单扩展属性字段
        /// </summary>
        public const string FormExtendedAttributeField = "ExtendedAttribute";

        #region Properties
        /// <summary>
        /// 流程管理实例
        /// </summary>
        public WorkflowProcessManager ProcessManager { get; set; }



        #region 其他属性


        /// <summary>
        /// 是否是只读查看
        /// </summary>
        public bool IsRead
        {
            get
            {
                // True unless isread is exactly "0", so a missing value means read-only.
                return Request["isread"] != "0";
            }
        }

        /// <summary>
        /// 转发Id，为了过滤已经处理过的内容
        /// </summary>
        public string ForwardId
        {
            get
            {
                return Request["forwardid"];
            }
        }

        #endregion
        
        #region CheckSubject
        /// <summary>
        /// 是否有脏数据，请以此属性判断是否弹出是否需要保存提示
        /// </summary>
        public bool IsDirtyData
        {

            get
            {
                // Kept on the host page rather than on this control.
                return BusinessPage.IsDirtyData;
            }
            set
            {
                BusinessPage.IsDirtyData = value;
            }
        }
        #endregion

        #region ActualTaskUser
        /// <summary>
        /// 当前实际执行任务的人
        /// </summary>
        public User ActualTaskUser
        {
            get
            {
                return this.ViewState["ActualTaskUser"] as User;
            }
            set
            {
                // Also sets ActualTaskUserId: the logged-in user's id when the value is null,
                // otherwise the given user's id, so both view-state keys stay consistent.
                this.ViewState["ActualTaskUser"] = value;
                ActualTaskUserId = this.ViewState["ActualTaskUser"] == null ? KPMSUser.UserId : ((User)this.ViewState["ActualTaskUser"]).UserId;
            }
        }
        /// <summary>
        /// 当前实际执行的用户Id
        /// </summary>
        public string ActualTaskUserId
        {
            get
            {
                // With no ATaskUId entry, the logged-in user counts as the actor.
                if (this.ViewState["ATaskUId"] == null)
                {
                    return KPMSUser.UserId;
                }
                return Convert.ToString(this.ViewState["ATaskUId"]);
            }
            set
            {
                this.ViewState["ATaskUId"] = value;
            }
        }
        #endregion

        #region CurrentActivity Properties
        /// <summary>
        /// 当前执行的活动名称
        /// </summary>
        public string CurrentActivityName
        {
            get
            {
                // Convert.ToString turns a missing view-state entry into an empty string rather
                // than null; the same holds for the activity id, activity type and participant
                // name below.
                return Convert.ToString(this.ViewState["CurActName"]);
            }
            set
            {
                this.ViewState["CurActName"] = value;
            }
        }
        /// <summary>
        /// 当前正在执行的任务ID
        /// </summary>
        public string CurrentActivityId
        {
            get
            {
                return Convert.ToString(this.ViewState["CurActId"]);
            }
            set
            {
                this.ViewState["CurActId"] = value;
            }
        }
        
        /// <summary>
        /// 当前执行的活动类型
        /// </summary>
        public string CurrentActivityType
        {
            get
            {
                return Convert.ToString(this.ViewState["CurActType"]);
            }
            set
            {
                this.ViewState["CurActType"] = value;
            }
        }
        #endregion

        #region CurrentRoleName
        /// <summary>
        /// 当前任务参与者名称
        /// </summary>
        public string CurrentParticipantName
        {
            get
            {
                return Convert.ToString(this.ViewState["CurParticipantName"]);
            }
            set
            {
                this.ViewState["CurParticipantName"] = value;
            }
        }
        #endregion

        #region About Access
        /// <summary>
        /// Holds the access level as integer text. Empty means not overridden, and the getter then
        /// uses the host page's ActionType.
        /// </summary>
        private string actionType;
        /// <summary>
        /// 动作类型(0:AccessLevel为0，1:AccessLevel为1，2:AccessLevel为2，3:AccessLevel为3，)
        /// </summary>
        public AccessLevel ActionType
        {
            get
            {
                if (!string.IsNullOrEmpty(actionType))
                {
                    return (AccessLevel)int.Parse(actionType);
                }
                return BusinessPage.ActionType;
            }
            set
            {
                actionType = Convert.ToString((int)value);
            }
        }

        #endregion

        #region FormId
        private string formId;
        /// <summary>
        /// 表单Id，请优先使用此ID
        /// </summary>
        public string FormId
        {
            get
            {
                // Read lazily from the formid request value. A value set directly wins, but
                // setting null or empty makes the next read go back to the request.
                if (string.IsNullOrEmpty(formId))
                {
                    formId = Request["formid"];
                }
                return formId;
            }
            set
            {
                formId = value;
            }
        }

        #endregion

        #region IsDesignMode
        public bool IsDesignMode { get; set; }
        #endregion

        #region BusinessPage
        private BaseFormPage baseBizPage;
        /// <summary>
        /// 业务页面
        /// </summary>
        protected BaseFormPage BusinessPage
        {
            get
            {
                // Uses the hosting page when it is a BaseFormPage. Otherwise a standalone
                // BaseFormPage is created and cached for this control, and state set through it is
                // not seen by the actual page.
                if (baseBizPage == null)
                {
                    baseBizPage = this.Page as BaseFormPage;
                }
                if (baseBizPage == null)
                {
                    baseBizPage = new BaseFormPage();
                }
                return baseBizPage;
            }
        }

        #endregion

        #region LinkedControl
        /// <summary>
        /// 连接的对象页面
        /// </summary>
        protected ILinkedControl LinkedControl
        {
            get
            {
                // Null when the page does not implement ILinkedControl; the instance getters below
                // then throw unless their values were set directly.
                return this.Page as ILinkedControl;
            }
        }
        #endregion

        #region InstanceParamProperties
        /// <summary>
        /// Guid.Empty means unset, and the getter then reads LinkedValue. Positions are fixed: 0 is
        /// the process instance, 1 the activity instance, 2 the approve result and 3 the business
        /// object id.
        /// </summary>
        private Guid processInstanceId = Guid.Empty;
        /// <summary>
        /// 流程实例Id
        /// </summary>
        public Guid ProcessInstanceId
        {
            get
            {
                if (processInstanceId != Guid.Empty)
                {
                    return processInstanceId;
                }
                // new Guid throws FormatException when the linked value is not GUID text.
                return new Guid(LinkedControl.LinkedValue[0].ToString());
            }
            set
            {
                this.processInstanceId = value;
            }
        }
        private Guid activityInstanceId = Guid.Empty;
        /// <summary>
        /// 活动实例Id
        /// </summary>
        public Guid ActivityInstanceId
        {
            get
            {
                if (activityInstanceId != Guid.Empty)
                {
                    return activityInstanceId;
                }
                return new Guid(LinkedControl.LinkedValue[1].ToString());
            }
            set
            {
                this.activityInstanceId = value;
            }
        }
        /// <summary>
        /// 表单审批结果共有两个值（true or false），如果为空表示第一次审批
        /// </summary>
        public string FormApproveResult
        {
            get
            {
                // A null linked value becomes an empty string, which the summary treats as the
                // first approval.
                return Convert.ToString(LinkedControl.LinkedValue[2]);
            }
        }
        /// <summary>
        /// 绑定业务的唯一标识
        /// </summary>
        protected string FormObjectId
        {
            get
            {
                return LinkedControl.LinkedValue[3].ToString();
            }
        }

        #endregion

        #endregion


        #region Events

        /// <summary>
        ///  
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        #endregion
        protected virtual void CloseWindow()
        {
            // Closing is delegated to the host page.
            BusinessPage.CloseWindow();
        }
        #region 对话框显示
        /// <summary>
        /// 是否使用对话框发送
        /// </summary>
        [Obsolete("始终为弹出DIV(始终为True)")]
        public virtual bool UseShowModelSender
        {
            get { return true; }
        }
        #endregion



        #region IBusinessObject Members
        #region Legacy

        #region data
        /// <summary>
        /// 业务数据
        /// </summary>
        public virtual DataSet ConditionDataSet
        {
            get { return null; }
        }

        /// <summary>
        /// 业务对象数据（表名与条件语句）
        /// </summary>
        public Dictionary<string, string> BusinessObjectData
        {
            get
            {
                return BusinessPage.BusinessObjectData;
            }
            set
            {
                BusinessPage.BusinessObjectData = value;
            }
        }
        #endregion

        #region attachment
        /// <summary>
        /// 附件存储类型
        /// </summary>
        public virtual FileStorageType AttachmentType
        {
            get { return FileStorageType.Database; }
        }
        #endregion

        #region Main
        /// <summary>
        /// 是否使用单证
        /// </summary>
        public virtual bool UseDocumentContainer
        {
            get { return false; }
        }
        #endregion

        #endregion

        #region OK

        #region WebForm
        #region ConditionExprEvaluateSubject
        /// <summary>
        /// 是否满足条件表达式，这个方法通常用来动态决定一个流程的流向
        /// </summary>
        /// <param name="workflowProcess"></param>
        /// <param name="transition"></param>
        /// <returns></returns>
        public virtual bool ConditionEval(WorkflowProcess workflowProcess, Transition transition)
        {
            // Keys are the process id and then the transition id. The plugin context carries the
            // business id, a freshly built OutputParameter and the current user.
            string[] keys = new[]
            {
                workflowProcess.Id, 
                transition.Id
            };

            TransitionEventContext context = new TransitionEventContext();
            context.BusinessId = this.BusinessObjectId;
            context.Params = this.OutputParameter;
            context.User = this.KPMSUser;

            object ret = PluginFactory.ExecutePlugin(keys, EventRuleType.ConditionExpr, transition, context);
            // A null result counts as false; a non-null result that is not a bool throws on the
            // cast.
            return ret != null && (bool)ret;
        }
        #endregion
        #region Parcipitants
        /// <summary>
        /// 选择任务的执行者
        /// </summary>
        /// <param name="participantChoice"></param>
        public virtual void SpecifiedParticipants(ParticipantChoice participantChoice)
        {
        }
        #endregion
        /// <summary>
        /// 构建流程时触发的方法,构建流程可以用来自动构建领导审批流程
        
        /// </summary>
        /// <param name="manager"></param>
        public virtual void ReadyToSendForm(WorkflowProcessManager manager)
        {
        }

        #region CheckEndPrecondtion
        /// <summary>
        /// 环节结束条件判断，如果没有此处事件那么返回null
        /// </summary>
        /// <param name="endActivity">环节名称</param>
        /// <param name="endInstanceRow">环节实例行</param>
        /// <returns>Null表示不存在此判断，true表示检查通过或设置通过，false表示检查未通过或设置结果</returns>
        public virtual bool? CanEndActivity(Activity endActivity, ProcessActivityInstanceRow endInstanceRow)
        {
            // Null means no end condition is defined for the activity.
            return null;
        }
        #endregion

        #region 动态加载
        /// <summary>
        /// 接收流程任务时触发
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="participants"></param>
        public virtual void ReceiveActivity(Activity activity, Participants participants)
        {
        }
        #endregion



        #region Excute
        /// <summary>
        /// 执行流程时触发
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="exeInstanceRow"></param>
        public virtual void ExecuteActivity(Activity activity, ProcessActivityInstanceRow exeInstanceRow)
        {
        }
        #endregion

        #region Rollback
        public virtual void RollbackedActivities(List<Activity> activities)
        {
        }
        #endregion
        #region Deliver
        /// <summary>
        /// 送阅环节参与表单改进
        /// </summary>
        /// <param name="part">参与人实例</param>
        public virtual void DeliverActiForm(Participant part)
        {
        }
        #endregion


        protected void CreateWorkflow(string packageName, string xpdlId, string businessId, string businessName, string formId, Participant receiveUser)
        {
            //工作流的构建
            WorkflowProcessManager manager = new WorkflowProcessManager(packageName, xpdlId, businessId) { GeneralTransaction = GlobalTransaction };
            manager.CreateWorkflowProcess(businessName, formId, receiveUser);
        }

        /// <summary>
        /// 业务表与审批表映射表的直接控制
        /// </summary>
        public virtual List<ProcessBusinessMapping> ProcessBusinessMappingList { get; set; }

        #endregion #WebFormInterface
        #region 数据
        /// <summary>
        /// 加载数据
        /// </summary>
        public virtual void LoadData()
        {
            // Loads only for Browse or Modify; other access levels leave the form unloaded. The
            // handler is attached just for the host page's LoadData, so BusinessPage_LoadingData
            // sees only that load. If LoadData throws, the detach line is skipped.
            if (ActionType == AccessLevel.Browse || ActionType == AccessLevel.Modify)
            {
                BusinessPage.LoadingData += new BaseBusinessPage.DataActionHandler(BusinessPage_LoadingData);
                this.BusinessPage.LoadData(this);
                BusinessPage.LoadingData -= new BaseBusinessPage.DataActionHandler(BusinessPage_LoadingData);
            }
        }

        /// <summary>
        /// Receives each table name and row passed by the host page's LoadingData event; the
        /// default does nothing.
        /// </summary>
        protected virtual void BusinessPage_LoadingData(string tableName, DataRow row)
        {
        }

        #region GlobalTransaction
        /// <summary>
        /// 全局事务
        /// </summary>
        public DbTransaction GlobalTransaction
        {
            get;
            set;
        }

        /// <summary>
        /// 事务结束时
        /// </summary>
        /// <param name="o">成功标记</param>
        public virtual void TransactionEnd(object o)
        {
        }


        [Obsolete("此方法以过时，请调用ReceiveActivity(Activity activity, Participants participants)")]
        public virtual void Notify(object choiceActivityName)
        {
        }
        #endregion
        #region ComleteProcess
        /// <summary>
        /// 流程结束时间触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void WorkflowEnd(object sender, EventArgs e)
        {
            // For each pair in BusinessObjectData, the table name and condition are both
            // upper-cased, and the text from the first WHERE onward is appended to an UPDATE that
            // sets FLAG to 1. For example, ("doc", "select * from doc where id='a1'") gives UPDATE
            // DOC SET FLAG=1 WHERE ID='A1'. A condition without WHERE makes IndexOf return -1, and
            // Substring throws ArgumentOutOfRangeException.
            string sql = "UPDATE {0} SET FLAG=1 {1}";
            foreach (KeyValuePair<string, string> pair in BusinessObjectData)
            {
                string tableName = pair.Key.ToUpper();
                string whereStatement = pair.Value.ToUpper();
                string conditionSql = whereStatement.Substring(whereStatement.IndexOf("WHERE"));
                string executeSql = string.Format(sql, tableName, conditionSql);
                PortalDB.ExecuteNonQuery(this.GlobalTransaction, CommandType.Text, executeSql);
            }
        }
        #endregion
        #region Properties
        public virtual string BusinessObjectId
        {
            get
            {
                // Read from and written to the host page; BusinessPage always returns an instance.
                if (BusinessPage != null)
                {
                    return BusinessPage.BusinessObjectId;
                }
                return null;
            }
            set
            {
                BusinessPage.BusinessObjectId = value;
            }
        }


        public virtual void InitBusinessObjectData()
        {
        }
        public virtual string BusinessObjectName
        {
            get
            {
                return BusinessPage.BusinessObjectName;
            }
            set
            {
                BusinessPage.BusinessObjectName = value;
            }
        }
        #endregion
        #region SaveData
        /// <summary>
        /// 临时保存数据
        /// </summary>
        public virtual void SaveData()
        {
            // The handler is attached only while the host page saves, and the host gets this
            // control's transaction before SaveData so the save uses the same transaction.
            BusinessPage.SavingData += new BaseBusinessPage.DataActionHandler(BusinessPage_SavingData);
            BusinessPage.GlobalTransaction = this.GlobalTransaction;
            BusinessPage.SaveData(this);
            BusinessPage.SavingData -= new BaseBusinessPage.DataActionHandler(BusinessPage_SavingData);
        }


        /// <summary>
        /// 数据境界前的保存前事件
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="row"></param>
        protected virtual void BusinessPage_SavingData(string tableName, DataRow row)
        {
            // ReadWrite stamps the version columns from the ver request value split on |; for
            // example, "2|5" sets PrimaryVersion to 2 and MinorVersion to 5. ver must be present,
            // and it needs a second part when MinorVersion exists.
            if (ActionType == AccessLevel.ReadWrite)
            {
                //返回版本是特例，返回版本应该是系统范畴的
                string[] versions = Request["ver"].Split('|');
                if (row.Table.Columns.Contains("PrimaryVersion"))
                {
                    row["PrimaryVersion"] = versions[0];
                }
                if (row.Table.Columns.Contains("MinorVersion"))
                {
                    row["MinorVersion"] = versions[1];
                }
            }
            else if (ActionType == AccessLevel.Modify)
            {
                // Modify fills an empty extended-attribute column once, with an Attributes element
                // holding the dialect-converted process instance id and the upper-cased form id. A
                // value already present is left alone, and FormId must not be null here.
                if (row.Table.Columns.Contains(FormExtendedAttributeField) && row[FormExtendedAttributeField] == DBNull.Value)
                {
                    string formExtendedAttribute = "<Attributes PID='{0}' FID='{1}'/>";
                    row[FormExtendedAttributeField] = string.Format(
                        formExtendedAttribute,
                        SqlDialectFactory.ConvertGuidToId(ProcessInstanceId),
                        (FormId.ToUpper()));
                }
            }
        }
        #endregion

        #region DeleteData
        /// <summary>
        /// 删除数据
        /// </summary>
        public virtual void DeleteData()
        {
            // The parameterless form deletes rows outright.
            this.DeleteData(false);
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="isValidate">是否只是标记为无效</param>
        public virtual void DeleteData(bool isValidate)
        {
            #region 2011-11-15
            // Soft delete uses the same WHERE extraction as WorkflowEnd but sets FLAG to 2, for
            // example UPDATE DOC SET FLAG=2 WHERE ID='A1'.
            if (isValidate)
            {
                string sql = "UPDATE {0} SET FLAG={1} {2}";
                foreach (KeyValuePair<string, string> pair in BusinessObjectData)
                {
                    string tableName = pair.Key.ToUpper();
                    string whereStatement = pair.Value.ToUpper();
                    string conditionSql = whereStatement.Substring(whereStatement.IndexOf("WHERE"));
                    string executeSql = string.Format(sql, tableName, 2, conditionSql);
                    PortalDB.ExecuteNonQuery(this.GlobalTransaction, CommandType.Text, executeSql);
                }
            }
            else
            {
                #region 按照约定删除数据
                // Hard delete runs DELETE FROM with the extracted WHERE clause for each table on
                // GlobalTransaction; an empty BusinessObjectData runs nothing.
                string sql = "DELETE FROM {0} {1}";
                foreach (KeyValuePair<string, string> pair in BusinessObjectData)
                {
                    string tableName = pair.Key.ToUpper();
                    string whereStatement = pair.Value.ToUpper();
                    string conditionSql = whereStatement.Substring(whereStatement.IndexOf("WHERE"));
                    string executeSql = string.Format(sql, tableName, conditionSql);
                    PortalDB.ExecuteNonQuery(this.GlobalTransaction, CommandType.Text, executeSql);
                }
                #endregion
            }
            #endregion
        }
        #endregion


        /// <summary>
        /// 回退数据
        /// </summary>
        public virtual void RollbackData()
        {
        }
        #region Organization
        /// <summary>
        /// 业务数据
        /// </summary>
        public virtual Dictionary<string, string> BaseBusinessOrganizations
        {
            get;
            set;
        }

        #endregion #Organization
        #endregion #Data
        #region IObjectSecurity Members
        /// <summary>
        /// 使用安全管理
        /// </summary>
        public override bool RequirePermission
        {
            get { return true; }
        }

        /// <summary>
        /// 执行授权时所依赖的ID
        /// </summary>
        public override Guid ObjectId
        {
            // Permission is keyed on the activity instance rather than the business object.
            get { return ActivityInstanceId; }
        }

        /// <summary>
        /// 检查权限
        /// 检查的方式为判断使用的的传参方式
        /// </summary>
        /// <param name="rule">授权解析器</param>
        /// <returns>通过返回授权的规则，否则返回空</returns>
        public override object CheckPermission(IRule rule)
        {
            // With a rule, the rule's access level is passed; otherwise this form's ActionType is
            // passed. The host page checks it together with the current activity name and id, and
            // this method always returns true.
            if (rule != null)
            {
                BusinessPage.CheckPermission(this, this.CurrentActivityName, (int)rule.Access, CurrentActivityId);
            }
            else
            {
                BusinessPage.CheckPermission(this, this.CurrentActivityName, (int)this.ActionType, CurrentActivityId);
            }
            return true;
        }


        /// <summary>
        /// 表单的安全类型
        /// </summary>
        public override ObjectSecurityType SecurityType
        {
            get { return ObjectSecurityType.Function; }
        }
        #endregion

        public virtual Dictionary<string, object> OutputParameter
        {
            get
            {
                // Builds a new dictionary on each read with the single key form_biz_table. It
                // holds the main data source's business info for BusinessObjectId, or null when
                // the form definition has no main data source.
                Dictionary<string, object> output = new Dictionary<string, object>();
                DataTable bizInfo = null;
                DataSource ds = BDHelper.GetMainDataSource(this.BusinessPage.FormDefinition);
                if (ds != null)
                {
                    bizInfo = BDHelper.BuildBizInfo(ds.TableCode, ds.PKCode, this.BusinessObjectId);
                }
                output.Add("form_biz_table", bizInfo);
                return output;
            }
        }

        public DataSet InputParameter { get; set; }

        public string GetInputParamVal(string paramName)
        {
            return this.GetInputParamVal(null, paramName);
        }

        public string GetInputParamVal(string tableName, string paramName)
        {
            DataTable table = null;
            // A null or empty tableName picks the first table; for example,
            // GetInputParamVal("Amount") reads Amount from the first row of Tables[0].
            if (string.IsNullOrEmpty(tableName))
            {
                table = InputParameter.Tables[0];
            }
            else
            {
                table = InputParameter.Tables[tableName];
            }
            // InputParameter must be set and the named table must exist. A table with no rows
            // throws ArgumentNullException carrying the message as its parameter name, and a
            // missing column also throws.
            if (table.Rows.Count == 0)
            {
                throw new ArgumentNullException("输入参数不存在。");
            }
            // DBNull becomes an empty string.
            return Convert.ToString(table.Rows[0][paramName]);
        }
        #endregion
        #region Progress事件
        /// <summary>
        /// 表单第一次加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void BeforeLoad(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 上传文件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void UploadFile(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 打印事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public virtual void PrintData(object sender, EventArgs e)
        {
        }
        #endregion
    }

    #endregion IBusinessObject
}
