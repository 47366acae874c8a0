/*
 * Runs one instance of a process from an XPDL package and keeps its instance and activity-instance
 * rows in the workflow database. CreateWorkflowProcess writes rows for the start activity of a new
 * instance. OpenWorkflowProcess loads an existing instance, and RunWorkflow needs that load
 * because it accepts only a Running or Active status read from the database. During Run the
 * definition's events reach private handlers that raise this class's events, run activity and
 * global plugins, resolve participants, send alerts, and start or resume sub-processes. Most steps
 * share one WorkflowData set, the cached definition and current activity, and GeneralTransaction.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using System.Data;
using System.Data.Common;
using System.Configuration;


using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;
using Belbeto.Organization.Standard;
using Belbeto.Configuration;
using Belbeto.SqlDialect;
using Belbeto.SOA.Workflow;

namespace Belbeto.SOA
{
    /// <summary>
    /// 流程引擎的功能说明。
    /// </summary>
    [Serializable]
    public class WorkflowProcessManager : IDisposable
    {
        /// <summary>
        /// 业务表单插件参数关键字
        /// </summary>
        public const string BizTableFlag = "form_biz_table";

        /// <summary>
        /// Stored as an integer in the PriorityLevel column. The members have no explicit values,
        /// so they number from 0 in the listed order, and the default priorityLevel below is 0.
        /// </summary>
        public enum Priority { 
           平件,
           急件,
           加急,
           特急           
        }

        /// <summary>
        /// 发送方式
        /// </summary>
        public enum SendTypeEnum
        {
            //启动流程
            Start,
            //发送
            Send,
            //回退
            Back
        }
        /// <summary>
        /// 流程处理模式
        /// </summary>
        public enum ProcessModeEnum
        { 
            /// <summary>
            /// Each member is written by name through ToString into the ProcessMode column of
            /// instance and activity rows, so PC is stored as the text "PC". Renaming a member
            /// changes the stored values.
            /// </summary>
            PC,
            APP,
            WeiXin,
            DD
        }
        /// <summary>
        /// Typed data set shared by every instance operation. It holds the WorkflowProcessInstance,
        /// ProcessActivityInstance and ActivityInstanceExtend tables: the load methods fill them,
        /// the handlers edit them and Save writes them back. It stays null until InitializeInstance
        /// or the property setter supplies it.
        /// </summary>
        WorkflowData workflowProcessInstance;
        string packageName;

        /// <summary>
        /// 表单id（业务接口）
        /// </summary>
        string formId;

        /// <summary>
        /// 流程定义中包含的流程Id
        /// </summary>
        string workflowProcessId;

        /// <summary>
        /// 是否为临时表单，暂存表单
        /// </summary>
        bool isTempForm = false;

        /// <summary>
        /// Gates plugin execution in CreateWorkflowProcess, DeleteProcess and the event handlers.
        /// ForceProcessFinish runs its plugins whatever this is. The work-time alert copy, the XOR
        /// join abort and the forwarding to public events also run when it is false.
        /// </summary>
        private bool isExecPlugin = true;

        /// <summary>
        /// Handed to the process definition as the BaseOrganizationId data field by
        /// SetWorkflowProcessDataFields. Nothing else in this class reads it.
        /// </summary>
        Dictionary<string, string> workflowBaseOrganizations;


        /// <summary>
        /// 与参与者相关的当前流程类型
        /// </summary>
        Belbeto.XPDL.Standard.WorkflowProcess workflowProcess;
        /// <summary>
        /// The user acting on the instance. NewProcessActivityData records it as creator and as the
        /// party of the activity row. It is passed, cast to User, into each plugin context and the
        /// participant resolver; the cast yields null for a participant that is not a User.
        /// </summary>
        Participant currentParticipant;
        /// <summary>
        /// Cache filled on the first read of CurrentActivity and not recomputed afterwards. It
        /// therefore reflects the status and ids that were loaded before that first read.
        /// </summary>
        Activity currentActivity;

        /// <summary>
        /// Copied into PriorityLevel of each instance row that NewProcessActivityData builds.
        /// Defaults to the first Priority member, 0.
        /// </summary>
        private int priorityLevel = (int)Priority.平件;
        string businessId;

        /// <summary>
        /// Read only by ExecuteWorkflowStartPlugin, whose context is the one plugin context that
        /// carries it.
        /// </summary>
        string triggerBizId;

        //发送处理模式
        private ProcessModeEnum processMode = ProcessModeEnum.PC;
        /// <summary>
        /// Written to the SendType and SendTypeId columns of the current activity row when those
        /// columns exist. A non-empty SendType also makes SaveWorkflowInstanceData save both tables
        /// instead of the instance table alone.
        /// </summary>
        private string sendType=string.Empty;
        private string sendTypeId = string.Empty;

        /// <summary>
        /// Set by the caller or read lazily from the loaded instance row. NewProcessActivityData
        /// stores it as ProcessInstanceName, and OnSubflowStart derives child names from the
        /// parent's stored name.
        /// </summary>
        string workflowProcessInstanceName;
        /// <summary>
        /// Passed as the BusinessData data field, and userChoice below as ParticipantChoice, when
        /// SetWorkflowProcessDataFields runs. Values assigned after that call do not reach the
        /// definition unless that method runs again.
        /// </summary>
        object conditionDataSet;
        object userChoice;

        /// <summary>
        /// 处理意见类型
        /// </summary>
        WorkItemOpinion opinion;

        /// <summary>
        /// 流程实例id
        /// </summary>
        private Guid processInstanceId = Guid.Empty;

        /// <summary>
        /// 环节实例id
        /// </summary>
        private Guid activityInstanceId = Guid.Empty;

        /// <summary>
        /// 父流程实例Id
        /// </summary>
        protected string ParentProcessInstanceId = null;

        /// <summary>
        /// 父环节实例Id
        /// </summary>
        protected string ParentActivityInstanceId = null;

        /// <summary>
        /// 流程状态
        /// </summary>
        ProcessTypeStatus workflowProcessStatus = ProcessTypeStatus.Created;
        /// <summary>
        /// Collects the SysActivityName of each activity the ActivityStart handler sees. Nothing in
        /// this class clears it, so repeated runs on one manager keep appending.
        /// </summary>
        List<string> startActivities = new List<string>();

        /// <summary>
        /// With nothing set, PackageName and WorkflowProcessId fall back to the first instance row.
        /// Instance data must therefore be supplied or loaded before the definition is read.
        /// </summary>
        public WorkflowProcessManager()
        {
        }

        /// <summary>
        /// Sets only the definition to use. Instance and activity ids are generated on first read,
        /// which is what CreateWorkflowProcess relies on for a new instance.
        /// </summary>
        public WorkflowProcessManager(string packageName, string workflowProcessId)
        {
            this.packageName = packageName;
            this.workflowProcessId = workflowProcessId;
        }

        /// <summary>
        /// Same as the two-argument form, plus the business record id that NewProcessActivityData
        /// stores in the instance row's BusinessId.
        /// </summary>
        public WorkflowProcessManager(string packageName, string workflowProcessId, string businessId)
        {
            this.packageName = packageName;
            this.workflowProcessId = workflowProcessId;
            this.businessId = businessId;
        }

        /// <summary>
        /// Used for sub-processes. The parent ids are turned into their default text form and
        /// uppercased, then written into the child's instance row by NewProcessActivityData.
        /// OnSubflowEnd queries children by the uppercased parent id, so this casing must match.
        /// </summary>
        public WorkflowProcessManager(Guid parentProcessInstId, Guid parentActInstId, string packageName, string workflowProcessId, string businessId)
        {
            this.workflowProcessId = workflowProcessId;
            this.packageName = packageName;
            this.ParentProcessInstanceId = Convert.ToString(parentProcessInstId).ToUpper();
            this.ParentActivityInstanceId = Convert.ToString(parentActInstId).ToUpper();
            this.businessId = businessId;
        }

        /// <summary>
        /// Targets an existing instance and activity instance. Follow it with OpenWorkflowProcess
        /// before running, so the package, process id and status come from the loaded rows;
        /// ForceProcessFinish loads the instance row itself.
        /// </summary>
        public WorkflowProcessManager(Guid processInstanceId, Guid activityInstanceId)
        {
            this.processInstanceId = processInstanceId;
            this.activityInstanceId = activityInstanceId;
        }

        /// <summary>
        ///  流程在假设状态中，启动以后有必要知道下一环节是什么，以及相关的参与者是谁
        ///  只有当下一环节是不确定的情况下，才需要调用本函数
        /// </summary>
        public ParticipantChoice GetNextActivities()
        {
            // Builds a map from each activity the current activity splits to onto the participants
            // found for it, without running the process. Subscribing before GetSplitActivities
            // lets any condition evaluation it raises reach OnConditionEval.
            ParticipantChoice choice = new ParticipantChoice();
            WorkflowProcess.ConditionEval += new ConditionEvalHandler(WorkflowProcess_ConditionEval);
            Activities nextSplitActivities = WorkflowProcess.GetSplitActivities(CurrentActivity);
            foreach (Activity nextActivity in nextSplitActivities)
            {
                // The entry is added before the lookup. A branch whose participant search throws
                // therefore still appears in the result, with an empty Participants list.
                choice.Add(nextActivity, new Participants());
                try
                {
                    // The handler is attached only while Participants is read. A lookup raised by
                    // that read goes to WorkflowProcess_LookForParticipants, which resolves
                    // against this manager's current activity row and user.
                    nextActivity.LookForParticipants += new LookForParticipantHandler(WorkflowProcess_LookForParticipants);
                    Participants ps = nextActivity.Participants;

                    nextActivity.LookForParticipants -= new LookForParticipantHandler(WorkflowProcess_LookForParticipants);

                    foreach (IParticipant participant in ps)
                    {
                        // Finds the entry just added by reference to nextActivity and appends each
                        // participant to it.
                        foreach (KeyValuePair<Activity, Participants> item in choice)
                        {
                            if (item.Key == nextActivity)
                            {
                                item.Value.Add(participant);
                            }
                        }
                    }
                }
                catch (ParticipantFoundError)
                {
                    // Either lookup exception leaves the activity in the choice with the empty
                    // list added above, and the loop moves on to the next branch.
                    continue;
                }
                catch (ParticipantNotFoundException)
                {

                    continue;
                }

            }
            return choice;
        }

        void WorkflowProcess_ConditionEval(WorkflowProcess process, Transition transition, out bool result)
        {
            // Defaults to false, so with no OnConditionEval subscriber each condition routed here
            // reports false.
            bool re = false;
            if (OnConditionEval != null)
            {
                OnConditionEval(process, transition, out re);
            }

            result = re;
        }

        public bool IsTempForm
        {
            get { return isTempForm; }
            set { isTempForm = value; }
        }

        public bool IsExecPlugin
        {
            get { return isExecPlugin; }
            set { isExecPlugin = value; }
        }

        public WorkflowData WorkflowProcessInstance
        {
            get { return workflowProcessInstance; }
            set { workflowProcessInstance = value; }
        }

        /// <summary>
        /// 获取流程定义保存的包名称
        /// </summary>
        public string PackageName
        {
            get
            {
                // When no package name was given, it is read from the first loaded instance row.
                // That read throws if the data set is null or has no instance row.
                if (string.IsNullOrEmpty(packageName))
                {
                    packageName = WorkflowProcessInstance.WorkflowProcessInstance[0].PackageName;
                }
                return packageName;
            }
            set { packageName = value; }
        }

        /// <summary>
        /// 表单id
        /// </summary>
        public string FormId
        {
            get { return formId; }
            set { formId = value; }
        }

        public int PriorityLevel
        {
            get { return priorityLevel; }
            set { priorityLevel = value; }
        }

        /// <summary>
        ///流程处理模式
        /// </summary>
        public ProcessModeEnum ProcessMode
        {
            get { return processMode; }
            set { processMode = value; }
        }

        /// <summary>
        /// 发送方式
        /// </summary>
        public string SendType
        {
            get { return sendType; }
            set { sendType = value; }
        }

        public string SendTypeId
        {
            get { return sendTypeId; }
            set { sendTypeId = value; }
        }

        /// <summary>
        /// 流程实例id
        /// </summary>
        public Guid ProcessInstanceId
        {
            get
            {
                // Reading this creates and keeps a new id when none is set, so a new instance gets
                // its id on first use. Because of this, OpenWorkflowProcess() on a manager with no
                // ids queries a fresh random id and fails with SetWorkflowProcessData's not-found
                // exception. CreateUserId tests the field instead, so that its check does not
                // create an id.
                if (processInstanceId == Guid.Empty)
                {
                    processInstanceId = Guid.NewGuid();
                }
                return processInstanceId;
            }
            set
            {
                processInstanceId = value;
            }
        }

        /// <summary>
        /// 环节实例id
        /// </summary>
        public Guid ActivityInstanceId
        {
            get
            {
                // Follows the same lazy rule as ProcessInstanceId: a missing activity instance id
                // is created and kept on first read.
                if (activityInstanceId == Guid.Empty)
                {
                    activityInstanceId = Guid.NewGuid();
                }
                return activityInstanceId;
            }
            set
            {
                activityInstanceId = value;
            }
        }

        public string WorkflowProcessId
        {
            get
            {
                // Falls back to the ProcessId of the first loaded instance row. There is no
                // setter, so otherwise only the constructors supply it.
                if (string.IsNullOrEmpty(workflowProcessId))
                {
                    workflowProcessId = WorkflowProcessInstance.WorkflowProcessInstance[0].ProcessId;
                }
                return workflowProcessId;
            }
        }

        /// <summary>
        /// Free-form parameters passed into every plugin context and the participant resolver.
        /// Under the BizTableFlag key, the ActivityStart handler expects a DataTable for form
        /// triggers.
        /// </summary>
        public Dictionary<string, object> WorkflowParameter { get; set; }

        public Dictionary<string, string> WorkflowBaseOrganizations
        {
            set { workflowBaseOrganizations = value; }
            get { return workflowBaseOrganizations; }
        }

        /// <summary>
        /// 获取当前流程实例对应的解析后的流程定义对象
        /// </summary>
        public Belbeto.XPDL.Standard.WorkflowProcess WorkflowProcess
        {
            get
            {
                // Loads the package by name and keeps a clone of the chosen process for this
                // manager. Event subscriptions, DataFields and instance ids set later all go onto
                // this cached object.
                if (workflowProcess == null)
                {

                    PackageType package = XPDLBuilder.GetPackageTypeByName(PackageName);
                    // A process id picks that process; with an empty id the first process in the
                    // package is used.
                    if(!string.IsNullOrEmpty(WorkflowProcessId))
                        workflowProcess = package.WorkflowProcesses[WorkflowProcessId].Clone();
                    else
                        workflowProcess = package.WorkflowProcesses[0].Clone();
                }
                return workflowProcess;
            }
        }

        public Participant CurrentParticipant
        {
            set { currentParticipant = value; }
            get { return currentParticipant; }
        }

        /// <summary>
        /// Set as a side effect of reading CurrentActivity on an opened instance. It holds the
        /// activity instance row that matched ActivityInstanceId.
        /// </summary>
        public WorkflowData.ProcessActivityInstanceRow CurrentActivityData { get; set; }

        public Activity CurrentActivity
        {
            get
            {
                if (currentActivity == null)
                {
                    // A manager that has not loaded instance data keeps the Created status, so it
                    // takes the first start activity of the definition. Only
                    // SetWorkflowProcessData changes the status and leads to the row lookup below.
                    if (WorkflowProcessStatus == ProcessTypeStatus.Created)
                    {
                        currentActivity = WorkflowProcess.GetStartActivity()[0];
                    }
                    else
                    {
                        // Looks up the row by the text form of ActivityInstanceId, so
                        // ProcessActivityInstance must already be loaded.
                        CurrentActivityData = WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(Convert.ToString(ActivityInstanceId));

                        // Returning without caching means that a later read tries the lookup
                        // again, for example after more rows have been loaded.
                        if (CurrentActivityData == null)
                            return null;

                        // Without an activity-set id, the activity lives at the top level of the
                        // definition. Otherwise it is looked up inside that activity set, and its
                        // owner links, set instance id and LevelCode are restored.
                        // AbortJoinActivities filters rows by LevelCode.
                        if (CurrentActivityData.IsActivitySetIdNull() || string.IsNullOrEmpty(CurrentActivityData.ActivitySetId))
                        {
                            currentActivity = WorkflowProcess.Activities[CurrentActivityData.ActivityId];
                            if (currentActivity != null)
                            {
                                // Instance id, sequence id and status from the row are copied onto
                                // the definition's activity object. RunWorkflow checks this Status
                                // before running.
                                currentActivity.ActivityInstanceId = CurrentActivityData.ActivityInstanceId;
                                currentActivity.ActivitySequenceId = CurrentActivityData.ActivitySequenceId;
                                currentActivity.Status = (ActivityStatus)CurrentActivityData.ActivityStatus;
                            }
                        }
                        else
                        {
                            currentActivity = WorkflowProcess.ActivitySets[CurrentActivityData.ActivitySetId].Activities[CurrentActivityData.ActivityId];//在activity set 内的活动
                            if (currentActivity != null)
                            {
                                currentActivity.Owner = WorkflowProcess;
                                currentActivity.ActivitySetOwner = WorkflowProcess.ActivitySets[CurrentActivityData.ActivitySetId];
                                currentActivity.ActivitySetOwner.ActivitySetInstanceId = CurrentActivityData.ActivitySetInstanceId;
                                currentActivity.ActivityInstanceId = CurrentActivityData.ActivityInstanceId;
                                currentActivity.ActivitySequenceId = CurrentActivityData.ActivitySequenceId;
                                currentActivity.LevelCode = CurrentActivityData.ActivityLevelCode;
                                currentActivity.Status = (ActivityStatus)CurrentActivityData.ActivityStatus;
                            }
                        }

                    }
                }
                return currentActivity;
            }
        }

        public string BusinessId
        {
            set { businessId = value; }
            get { return businessId; }
        }

        public string TriggerBizId
        {
            get { return triggerBizId; }
            set { triggerBizId = value; }
        }

        public string CreateUserId
        {
            get
            {
                // Tests the field, not the lazy property. With no id, the instance is not yet
                // started and the current participant is the creator; otherwise the loaded row's
                // CreatorId is returned.
                if (processInstanceId == Guid.Empty)
                {//未启动的用户
                    return CurrentParticipant.Id;
                }
                else
                    return WorkflowProcessInstance.WorkflowProcessInstance[0].CreatorId;
            }
        }

        public string WorkflowProcessInstanceName
        {
            get
            {
                // Lazily reads the name from the first loaded instance row when none was set.
                if (string.IsNullOrEmpty(workflowProcessInstanceName))
                {
                    workflowProcessInstanceName = WorkflowProcessInstance.WorkflowProcessInstance[0].ProcessInstanceName;
                }
                return workflowProcessInstanceName;
            }
            set
            {
                workflowProcessInstanceName = value;
            }
        }

        /// <summary>
        /// 用于条件求值的数据
        /// </summary>
        public object ConditionDataSet
        {
            set
            {
                conditionDataSet = value;
            }
            get
            {
                return conditionDataSet;
            }
        }

        public object UserChoice
        {
            set { userChoice = value; }
            get { return userChoice; }
        }

        public WorkItemOpinion WorkOpinion
        {
            set { opinion = value; }
            get { return opinion; }
        }

        /// <summary>
        /// 环节执行的时候，使用同一个事务
        /// </summary>
        public DbTransaction GeneralTransaction { get; set; }


        /// <summary>
        /// 当某一个环节执行时触发的事件
        /// </summary>
        public event ActivityExecuteHanlder OnActivityExecute;
        /// <summary>
        /// 当某一个环节完成时
        /// </summary>
        public event ActivityCanEndHandler OnActivityCanEnd;
        /// <summary>
        /// 当环节被执行时
        /// </summary>
        public event ActivityInstanceStartHandler OnActivityInstanceStart;
        /// <summary>
        /// 当流程启动时出发启动该事件
        /// </summary>
        public event EventHandler WorkflowStart;
        /// <summary>
        /// 当流程实例完成时
        /// </summary>
        public event EventHandler WorkflowEnd;
        /// <summary>
        /// 当有一个环节正在接收时发生
        /// </summary>
        public event ParticipantReceiveHandler OnReceiveActivity;
        /// <summary>
        /// 条件求值
        /// </summary>
        public event ConditionEvalHandler OnConditionEval;


        /// <summary>
        /// 用于判定当前流程的状态。
        /// </summary>
        public ProcessTypeStatus WorkflowProcessStatus
        {
            get
            {
                // Read-only. It starts as Created and changes only when SetWorkflowProcessData
                // loads the instance row. Status changes that RunWorkflow or
                // SaveWorkflowInstanceData make to the row in memory do not update it.
                return workflowProcessStatus;
            }
        }

        /// <summary>
        /// 创建新流程实例
        /// </summary>
        public Guid CreateWorkflowProcess(string businessName, string formId, Participant receiveUser)
        {
            // Sets the creator, instance name and form before delegating. receiveUser must not be
            // null, because NewProcessActivityData reads its id, name and organization.
            CurrentParticipant = receiveUser;
            WorkflowProcessInstanceName = businessName;
            FormId = formId;
            return CreateWorkflowProcess(FormId);
        }

        /// <summary>
        /// 创建新流程实例
        /// </summary>
        /// <param name="formId">表单id</param>
        /// <returns>当前流程实例id</returns>
        public Guid CreateWorkflowProcess(string formId)
        {
            FormId = formId;
            // Both getters fall back to the first instance row when empty. On a fresh manager the
            // values must therefore come from a constructor or from the PackageName setter.
            if (string.IsNullOrEmpty(WorkflowProcessId) || string.IsNullOrEmpty(PackageName))
            {
                throw new ArgumentException("没有初始化流程定义：PackageName,WorkflowProcessId");
            }

            // The data set must exist before rows are added. The rows are saved before the start
            // plugins are called, so the instance is written by the time those plugins run.
            InitializeInstance();
            NewProcessActivityData(DateTime.Now);
            Save();

            if (IsExecPlugin)
            {
                // Start plugins receive the definition object, so its ProcessInstanceId is stamped
                // first when still empty.
                if (string.IsNullOrEmpty(WorkflowProcess.ProcessInstanceId))
                {
                    WorkflowProcess.ProcessInstanceId = SqlDialectFactory.ConvertGuidToId(this.ProcessInstanceId);
                }

                ExecuteWorkflowStartPlugin(WorkflowProcess);
            }
            return this.ProcessInstanceId;
        }

        public void CreateSubFlowProcess()
        {
            // Same check and row building as CreateWorkflowProcess(string), but without saving or
            // plugins. The caller adds several instances to one data set and saves them together,
            // as OnSubflowStart does.
            if (string.IsNullOrEmpty(this.WorkflowProcessId) || string.IsNullOrEmpty(PackageName))
            {
                throw new Exception("没有初始化流程定义：PackageName,WorkflowProcessId");
            }

            this.InitializeInstance();
            this.NewProcessActivityData(System.DateTime.Now);
        }

        /// <summary>
        /// 设置一个新的Workflow
        /// </summary>
        private void InitializeInstance()
        {
            // Keeps an existing data set, so later loads and new rows accumulate in the same
            // object.
            if (workflowProcessInstance == null)
            {
                workflowProcessInstance = new WorkflowData();
            }
        }

        /// <summary>
        /// 创建一个新的数据行添加到流程实例表中
        /// </summary>
        private void NewProcessActivityData(DateTime startDateTime)
        {
            // Builds one instance row and one activity row for the start of an instance and adds
            // both to the data set without saving. For a non-temporary form, ProcessStatus becomes
            // Running. A temporary form gets Created, which SaveWorkflowInstanceData later turns
            // into Running once the form is no longer temporary. The activity row is Open_running
            // in both cases.
            DataTable instanceTable = WorkflowProcessInstance.WorkflowProcessInstance;
            WorkflowData.WorkflowProcessInstanceRow inst = WorkflowProcessInstance.WorkflowProcessInstance.NewWorkflowProcessInstanceRow();
            // Reading ProcessInstanceId here fixes the id for a new manager, and the activity row
            // below reuses the same value.
            inst.ProcessInstanceId = SqlDialectFactory.ConvertGuidToId(ProcessInstanceId);
            inst.ProcessInstanceName = WorkflowProcessInstanceName;
            inst.ProcessName = WorkflowProcess.Name;
            inst.PackageName = PackageName;
            inst.FormId = FormId;

            // Parent ids are written only for sub-processes, which the five-argument constructor
            // sets up.
            if (!string.IsNullOrEmpty(ParentProcessInstanceId))
            {
                inst.ParentProcessInstanceId = ParentProcessInstanceId;
                inst.ParentActivityInstanceId = ParentActivityInstanceId;
            }

            inst.ProcessId = WorkflowProcessId;
            if (IsTempForm)
            {
                inst.ProcessStatus = (int)ProcessTypeStatus.Created;//未运行
            }
            else
            {
                inst.ProcessStatus = (int)ProcessTypeStatus.Running;//运行中
            }
            inst.PriorityLevel = PriorityLevel;
            inst.SecretLevel = 0;
            inst.StartDateTime = startDateTime;
            // CurrentParticipant must be set before this point. Its id, name and organization fill
            // both the creator fields here and the party fields of the activity row.
            inst.CreatorId = CurrentParticipant.Id;
            inst.CreatorName = CurrentParticipant.Name;
            inst.CreatorOrganizationId = CurrentParticipant.OwnerOrgId;
            inst.CreatorOrganizationName = CurrentParticipant.OwnerOrgName;
            inst.BusinessId = this.BusinessId;
            
            inst.ProcessMode = ProcessMode.ToString();
            inst.LastRunDate = DateTime.Now;

            instanceTable.Rows.Add(inst);

            //活动实例表
            DataTable activityTable = WorkflowProcessInstance.ProcessActivityInstance;

            WorkflowData.ProcessActivityInstanceRow act = WorkflowProcessInstance.ProcessActivityInstance.NewProcessActivityInstanceRow();

            // For a manager that has not loaded instance data, this is the definition's first
            // start activity, cached after the first read.
            act.ActivityId = CurrentActivity.Id;
            act.ActivityName = CurrentActivity.Name;
            act.ParticipantName = CurrentActivity.Participant.Name;
            act.ActivityType = Belbeto.XPDL.Common.ActivityType.Atomic.ToString();
            act.ProcessInstanceId = SqlDialectFactory.ConvertGuidToId(ProcessInstanceId);
            if (ActivityInstanceId == Guid.Empty)
            {
                var actinstid = Guid.NewGuid();
                this.ActivityInstanceId = actinstid;
            }
            act.ActivityInstanceId = SqlDialectFactory.ConvertGuidToId(ActivityInstanceId);
            // Writing the id back onto the definition's activity keeps the in-memory definition
            // pointing at the row just created.
            CurrentActivity.ActivityInstanceId = SqlDialectFactory.ConvertGuidToId(ActivityInstanceId);
            // Each call makes a new sequence id, so SetActivityEnd, which matches by
            // ActivitySequenceId, reaches only rows that share this value.
            act.ActivitySequenceId = SqlDialectFactory.ConvertGuidToId(Guid.NewGuid());
            act.ActivityStatus = (int)ActivityStatus.Open_running;
            act.PartId = CurrentParticipant.Id;
            act.PartName = CurrentParticipant.Name;
            act.PartOrganizationId = CurrentParticipant.OwnerOrgId;
            act.PartOrganizationName = CurrentParticipant.OwnerOrgName;
            // The creator's organization becomes the row's base organization.
            // WorkflowProcess_LookForParticipants later passes it to the participant resolver.
            act.BaseOrganizationId = CurrentParticipant.OwnerOrgId;
            act.ProcessMode = ProcessMode.ToString();

            act.ReceiveDateTime = DateTime.Now;
            activityTable.Rows.Add(act);

        }


        /// <summary>
        /// 设置当前流程的数据，流程实例
        /// </summary>
        public void SetWorkflowProcessInstanceData()
        {
            // Loads only the instance row for the processInstanceId field, leaving activity rows
            // and the cached status untouched. ForceProcessFinish uses it so that the package and
            // process id can be read from that row.
            InitializeInstance();
            string sql = string.Format("SELECT * FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));
            
            //加载
            string[] tablenames = new string[] { "WORKFLOWPROCESSINSTANCE" };
            AppConfig.WorkflowDataBase.LoadDataSet(cmd, workflowProcessInstance, tablenames);

        }

        /// <summary>
        /// 运行之前保存运行信息
        /// </summary>
        public void SaveWorkflowInstanceData()
        {
            // The using block calls Dispose on the instance data set when saving ends, as Save
            // also does.
            using (WorkflowProcessInstance)
            {
                // A temporary form is held at Created. Otherwise Created becomes Running and any
                // other status is kept; for example, an Active instance stays Active.
                if (IsTempForm)
                {
                    WorkflowProcessInstance.WorkflowProcessInstance[0].ProcessStatus = (int)ProcessTypeStatus.Created;//未运行
                }
                else
                {
                    if (WorkflowProcessInstance.WorkflowProcessInstance[0].ProcessStatus == (int)ProcessTypeStatus.Created)
                    {
                        WorkflowProcessInstance.WorkflowProcessInstance[0].ProcessStatus = (int)ProcessTypeStatus.Running;//运行中
                    }
                }

                // With a send type, the current activity row is stamped and both tables are saved
                // through Save. The row is found by comparing ActivityInstanceId against its
                // default text form.
                if (!string.IsNullOrEmpty(SendType))
                {
                    DataRow[] foundRows;
                    foundRows = WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityInstanceId='" + ActivityInstanceId + "'");
                    if (foundRows.Length > 0)
                    {
                        DataRow row = foundRows[0];
                        if (row.Table.Columns.Contains("SendType"))
                        {
                            row["SendType"] = SendType;
                        }

                        if (row.Table.Columns.Contains("SendTypeId"))
                        {
                            row["SendTypeId"] = SendTypeId;
                        }
                    }
                    this.Save();
                }
                else
                {
                    //这里仅保存流程实例表数据，不保存活动实例
                    string[] TableNames = new string[] { "WORKFLOWPROCESSINSTANCE" };
                    // Without a send type, only the instance table is written, inside
                    // GeneralTransaction, so pending changes to activity rows stay unsaved.
                    AppConfig.WorkflowDataBase.UpdateDataSet(WorkflowProcessInstance, TableNames, TableNames, GeneralTransaction);
                }
            }

        }

        /// <summary>
        /// 保存流程发展的过程
        /// </summary>
        public void Save()
        {
            // Writes both tables through the data-access layer inside GeneralTransaction. The
            // table names are listed with the instance table first, and the using block disposes
            // the data set when done.
            using (WorkflowProcessInstance)//保存数据
            {

                string[] TableNames = new string[] { "WORKFLOWPROCESSINSTANCE", "PROCESSACTIVITYINSTANCE" };
                // For MySQL the two tables are updated in separate calls, one per table name,
                // instance table first. Other dialects pass both names in one call.
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    foreach (var item in TableNames)
                    {
                        AppConfig.WorkflowDataBase.UpdateDataSet(WorkflowProcessInstance, item, item, GeneralTransaction);
                    }
                }
                else
                {
                    AppConfig.WorkflowDataBase.UpdateDataSet(WorkflowProcessInstance, TableNames, TableNames, GeneralTransaction);
                }

            }
        }

        /// <summary>
        /// 以某一环节开始运行流程。
        /// </summary>
        public ResultMultiple RunWorkflow()
        {
            return RunWorkflow(null);
        }


        /// <summary>
        /// 以某一环节开始运行流程。
        /// </summary>
        public ResultMultiple RunWorkflow(object parameter)
        {
            // Only an activity that is Open_not_running or Open_running can be run. Its Status
            // comes from the loaded row through CurrentActivity, so OpenWorkflowProcess normally
            // precedes this call.
            try
            {

                //check if the current activity status is in Open_running or Open_not_running
                if (CurrentActivity.Status != ActivityStatus.Open_not_running && CurrentActivity.Status != ActivityStatus.Open_running)
                    throw new Exception("当前环节已经完成或已经在执行当中。");

                // Handlers are attached to the cached definition for the duration of Run and
                // removed in finally, so a second RunWorkflow on the same manager does not receive
                // each event twice.
                WorkflowProcess.OnStart += new EventHandler(WorkflowProcess_OnStart);
                WorkflowProcess.ActivityStart += new EventHandler(WorkflowProcess_ActivityStart);
                WorkflowProcess.ActivityEnd += new ActivityEventHandler(WorkflowProcess_ActivityEnd);
                WorkflowProcess.ActivityInstanceStart += new ActivityInstanceStartHandler(WorkflowProcess_ActivityInstanceStart);


                WorkflowProcess.OnSubflowEnd += new EventHandler(WorkflowProcess_OnSubflowEnd);
                WorkflowProcess.OnEnd += new EventHandler(WorkflowProcess_OnEnd);
                WorkflowProcess.OnSubflowStart += new EventHandler(WorkflowProcess_OnSubflowStart);


                WorkflowProcess.LookForParticipants += new LookForParticipantHandler(WorkflowProcess_LookForParticipants);
                WorkflowProcess.ParticipantReceive += new ParticipantReceiveHandler(WorkflowProcess_ParticipantReceive);
                WorkflowProcess.ActivityExecute += new ActivityExecuteHanlder(WorkflowProcess_ActivityExecute);
                WorkflowProcess.ActivityCanEnd += new ActivityCanEndHandler(WorkflowProcess_ActivityCanEnd);

                // Records the run time on the in-memory instance row; the Save at the end writes
                // it.
                WorkflowProcessInstance.WorkflowProcessInstance[0].LastRunDate = DateTime.Now;

                // The status comes from SetWorkflowProcessData, so a manager whose status was
                // never loaded still holds Created and is rejected here. Running is promoted to
                // Active on the row only, not in the cached field.
                if (WorkflowProcessStatus != ProcessTypeStatus.Active && WorkflowProcessStatus != ProcessTypeStatus.Running)
                {
                    throw new Exception("流程已经停止。");
                }
                if (WorkflowProcessStatus != ProcessTypeStatus.Active)
                    WorkflowProcessInstance.WorkflowProcessInstance[0].ProcessStatus = (int)ProcessTypeStatus.Active;

                // Run starts at the current activity and raises the events handled below. Those
                // handlers may add rows, change statuses and start sub-processes in the same data
                // set.
                ResultMultiple results = WorkflowProcess.Run(CurrentActivity);
                DataRow[] foundRows;
                // After the run, the row of the activity that was run from records the process
                // mode and, when those columns exist, the send type.
                foundRows = WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityInstanceId='" + ActivityInstanceId + "'");
                if (foundRows.Length > 0)
                {
                    DataRow row = foundRows[0];
                    row["ProcessMode"] = ProcessMode.ToString();

                    if (row.Table.Columns.Contains("SendType"))
                    {
                        row["SendType"] = SendType;
                    }
                    
                    if (row.Table.Columns.Contains("SendTypeId"))
                    {
                        row["SendTypeId"] =SendTypeId;
                    }
                }

                // One Save persists the instance row, the stamped activity row and any rows the
                // handlers changed, such as rows ended by AbortJoinActivities.
                Save();
                return results;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Each handler attached above is removed here, even when Run or the status checks
                // throw.
                WorkflowProcess.OnSubflowStart -= new EventHandler(WorkflowProcess_OnSubflowStart);
                WorkflowProcess.OnStart -= new EventHandler(WorkflowProcess_OnStart);
                WorkflowProcess.ActivityStart -= new EventHandler(WorkflowProcess_ActivityStart);
                WorkflowProcess.ActivityEnd -= new ActivityEventHandler(WorkflowProcess_ActivityEnd);
                WorkflowProcess.ActivityInstanceStart -= new ActivityInstanceStartHandler(WorkflowProcess_ActivityInstanceStart);
                WorkflowProcess.OnSubflowEnd -= new EventHandler(WorkflowProcess_OnSubflowEnd);
                WorkflowProcess.OnEnd -= new EventHandler(WorkflowProcess_OnEnd);
                WorkflowProcess.LookForParticipants -= new LookForParticipantHandler(WorkflowProcess_LookForParticipants);
                WorkflowProcess.ParticipantReceive -= new ParticipantReceiveHandler(WorkflowProcess_ParticipantReceive);
                WorkflowProcess.ActivityExecute -= new ActivityExecuteHanlder(WorkflowProcess_ActivityExecute);
                WorkflowProcess.ActivityCanEnd -= new ActivityCanEndHandler(WorkflowProcess_ActivityCanEnd);
            }
        }

        #region Event Handle

        /// <summary>
        /// 当环节活动完成时触发
        /// </summary>
        bool? WorkflowProcess_ActivityCanEnd(Activity activity, WorkflowData.ProcessActivityInstanceRow endInstanceRow)
        {
            // Forwards to OnActivityCanEnd; with no subscriber the result is null.
            if (OnActivityCanEnd != null)
            {
                return OnActivityCanEnd(activity, endInstanceRow);
            }
            return null;
        }

        //activity 即将转到的环节
        void WorkflowProcess_ActivityEnd(Belbeto.XPDL.Standard.Activity activity, EventArgs args)
        {
            // The event's activity is the one being moved to, while CurActName comes from the
            // activity this manager was opened on. Plugins configured for that activity are keyed
            // by process id and activity id and run first, only when CanExeActivityPlugin allows.
            // Global activity plugins then run in either case.
            if (IsExecPlugin)
            {
                ActivityEventContext plugincontext = new ActivityEventContext()
                {
                    BusinessId = BusinessId,
                    Process = WorkflowProcess,
                    XPDLAction = XPDLAction.OnActivityComplete,
                    EventTransaction = GeneralTransaction,
                    CurActName = CurrentActivity.SysActivityName,
                    TarActName = activity.SysActivityName,
                    User = this.CurrentParticipant as User,
                    Params = WorkflowParameter
                };
                //执行环节插件,先执行指定环节插件

                if (XPDLImplement.CanExeActivityPlugin(activity, XPDLAction.OnActivityComplete))
                {
                    string[] keys = new string[] { WorkflowProcess.Id, activity.Id };
                    PluginFactory.ExecutePlugin(keys, EventRuleType.ActivityEvent, activity, plugincontext);
                }

                PluginFactory.ExecuteGlobalPlugin(EventRuleType.ActivityEvent, activity, plugincontext);
            }
        }

        void WorkflowProcess_ActivityExecute(Belbeto.XPDL.Standard.Activity activity, WorkflowData.ProcessActivityInstanceRow exeInstanceRow)
        {
            // OnActivityExecute subscribers run before any plugin. Plugins then follow the same
            // specific-then-global order as the completion handler.
            if (OnActivityExecute != null)
                OnActivityExecute(activity, exeInstanceRow);

            if (IsExecPlugin)
            {
                ActivityEventContext plugincontext = new ActivityEventContext()
                {
                    BusinessId = BusinessId,
                    Process = WorkflowProcess,
                    XPDLAction = XPDLAction.OnActivityExecute,
                    EventTransaction = GeneralTransaction,
                    CurActName = CurrentActivity.SysActivityName,
                    TarActName = activity.SysActivityName,
                    User = this.CurrentParticipant as User,
                    Params = WorkflowParameter
                };
                //执行环节插件,先执行指定环节插件

                if (XPDLImplement.CanExeActivityPlugin(activity, XPDLAction.OnActivityExecute))
                {
                    string[] keys = new string[] { WorkflowProcess.Id, activity.Id };
                    PluginFactory.ExecutePlugin(keys, EventRuleType.ActivityEvent, activity, plugincontext);
                }

                PluginFactory.ExecuteGlobalPlugin(EventRuleType.ActivityEvent, activity, plugincontext);
            }
        }

        void WorkflowProcess_ParticipantReceive(Belbeto.XPDL.Standard.Activity activity, Belbeto.XPDL.Standard.Participants participants)
        {
            // OnReceiveActivity subscribers run first, with the activity and the participants
            // receiving it.
            if (OnReceiveActivity != null)
            {
                OnReceiveActivity(activity, participants);
            }

            // Unlike the completion and execute handlers, this one puts the receiving participants
            // into the plugin context.
            if (IsExecPlugin)
            {
                string[] keys = new string[] { WorkflowProcess.Id, activity.Id };
                ActivityEventContext plugincontext = new ActivityEventContext()
                {
                    BusinessId = BusinessId,
                    Process = WorkflowProcess,
                    XPDLAction = XPDLAction.OnReceive,
                    Participants = participants,
                    EventTransaction = GeneralTransaction,
                    CurActName = CurrentActivity.SysActivityName,
                    TarActName = activity.SysActivityName,
                    User = this.CurrentParticipant as User,
                    Params = WorkflowParameter
                };
                //执行环节插件,先执行指定环节插件

                if (XPDLImplement.CanExeActivityPlugin(activity, XPDLAction.OnReceive))
                {
                    PluginFactory.ExecutePlugin(keys, EventRuleType.ActivityEvent, activity, plugincontext);
                }
                //执行全局插件
                PluginFactory.ExecuteGlobalPlugin(EventRuleType.ActivityEvent, activity, plugincontext);
            }
        }

        public List<string> StartActivities
        {
            get
            {
                // Returns the list itself, not a copy, so callers also see names added by later
                // runs.
                return startActivities;
            }
        }

        void WorkflowProcess_ActivityInstanceStart(object sender, WfEventArgs args)
        {
            // args supplies the activity instance that was just started and the participant who
            // receives it. The receiver is wrapped as a one-item Participants list for the
            // plugins.
            Activity activity = args.Activity;
            Participant receive = args.Participant;

            ActivityEventContext plugincontext = new ActivityEventContext()
            {
                BusinessId = BusinessId,
                Process = WorkflowProcess,
                XPDLAction = XPDLAction.OnActivityStart,
                Participants = new Participants() { receive },
                EventTransaction = GeneralTransaction,
                CurActName = CurrentActivity.SysActivityName,
                TarActName = activity.SysActivityName,
                User = this.CurrentParticipant as User,
                Params = WorkflowParameter
            };

            // When the engine supplies the new row, work-time alert settings for this process and
            // form are copied onto it. This happens even when plugins are off.
            if (args.ActivityDataRow != null)//活动实例存在
            {
                //查询预警设置
                List<ActivityExCfg> allWorkTimeExCfgs = WorkflowFactory.GetAllAlertCfg(new ActivityExCfg() { ProcessId = WorkflowProcess.Id, FormId = FormId });
                // The first setting whose ActivityId matches case-insensitively and whose Flag
                // equals ActivityYjSet.工作时限预警 is used. A null WorkTime or PreAlert leaves that
                // column unchanged.
                var workTimeExCfg = allWorkTimeExCfgs.Find(c => string.Compare(c.ActivityId, args.Activity.Id, true) == 0 && c.Flag == (int)ActivityYjSet.工作时限预警);
                if (workTimeExCfg != null)
                {
                    if (workTimeExCfg.WorkTime != null)
                    {
                        args.ActivityDataRow.WorkTime = workTimeExCfg.WorkTime.Value;
                    }
                    if (workTimeExCfg.PreAlert != null)
                    {
                        args.ActivityDataRow.PreAlert = workTimeExCfg.PreAlert.Value;
                    }
                }
            }

            if (IsExecPlugin)
            {
                //执行插件
                //执行环节插件,先执行指定环节插件
                if (XPDLImplement.CanExeActivityPlugin(activity, XPDLAction.OnActivityStart))
                {
                    string[] keys = new string[] { WorkflowProcess.Id, activity.Id };
                    PluginFactory.ExecutePlugin(keys, EventRuleType.ActivityEvent, activity, plugincontext);
                }
                //再执行全局插件
                PluginFactory.ExecuteGlobalPlugin(EventRuleType.ActivityEvent, activity, plugincontext);
                //发送提醒
                Belbeto.SOA.NotificationMgr mgr = new Belbeto.SOA.NotificationMgr();
                // The alert receives a fresh Activity that carries only the id, name and instance
                // id of the started activity.
                var curActivity = new Belbeto.XPDL.Standard.Activity();
                curActivity.Id = activity.Id;
                curActivity.Name = activity.Name;
                curActivity.ActivityInstanceId = activity.ActivityInstanceId;
                mgr.SendActivityAlert(WorkflowProcessInstanceName, WorkflowProcess, curActivity, receive, FormId);
            }
        }

        void WorkflowProcess_ActivityStart(object sender, EventArgs e)
        {

            Belbeto.XPDL.Standard.Activity ctivity = sender as Belbeto.XPDL.Standard.Activity;

            // The name is recorded before any plugin runs, so the list also holds activities whose
            // plugins later fail.
            startActivities.Add(ctivity.SysActivityName);

            // When the entered activity is an XOR join, sibling branch instances that are still
            // running are ended in memory before any plugin runs. This step does not depend on
            // IsExecPlugin.
            if (XPDLImplement.OnEnterAbortJoinActivities(ctivity))//如果进入到异或连接汇聚节时发生
            {
                AbortJoinActivities(ctivity);
            }

            if (IsExecPlugin)
            {
                //执行插件
                ActivityEventContext plugincontext = new ActivityEventContext()
                {
                    BusinessId = BusinessId,
                    Process = WorkflowProcess,
                    XPDLAction = XPDLAction.OnActivityTransition,
                    EventTransaction = GeneralTransaction,
                    CurActName = CurrentActivity.SysActivityName,
                    TarActName = ctivity.SysActivityName,
                    User = this.CurrentParticipant as User,
                    Params = WorkflowParameter
                };

                //执行环节插件,先执行指定环节插件

                if (XPDLImplement.CanExeActivityPlugin(ctivity, XPDLAction.OnActivityTransition))
                {
                    string[] keys = new string[] { WorkflowProcess.Id, ctivity.Id };
                    PluginFactory.ExecutePlugin(keys, EventRuleType.ActivityEvent, ctivity, plugincontext);
                }

                PluginFactory.ExecuteGlobalPlugin(EventRuleType.ActivityEvent, ctivity, plugincontext);
                //执行表单的触发器
                if (this.WorkflowParameter != null && this.WorkflowParameter.ContainsKey(BizTableFlag))
                {
                    // The parameter must be a DataTable; any other type gives a null BizTable. The
                    // form is matched by FormID, case-insensitively, among AllWorkflows. Triggers
                    // keyed by the form's ObjectId and the entered activity's id then run, with
                    // this manager placed in ForwardFormContext.
                    var table = WorkflowParameter[BizTableFlag] as System.Data.DataTable;
                    var ctx =  new FeatureContext() {
                                BizTable = table,
                                BusinessId = BusinessId,
                                User = this.CurrentParticipant as User,
                                CreateWorkflowContext = new CreateWorkflowContext()
                                {
                                 User = this.CurrentParticipant as User
                                },
                                ForwardFormContext = new ForwardFormContext() { ProcessManager = this },
                                MessageContext = new MessageContext() { SendUser = this.CurrentParticipant as User },
                                EventTransaction = GeneralTransaction
                                };
                    var form = WorkflowFactory.AllWorkflows.FirstOrDefault(f => string.Compare(f.FormID,FormId, true) == 0);
                    TriggerFactory.ExecuteTriggers(form.ObjectId,ctivity.Id,ctx);
                }

            }
        }

        void WorkflowProcess_LookForParticipants(Activity activity, Participant resultParticipants)
        {
            // The base organization comes from the current activity instance row, not from the
            // activity being resolved. The resolver receives the acting user, that organization
            // and the current activity, and works on resultParticipants.
            WorkflowData.ProcessActivityInstanceRow curActivityInstRow = WorkflowProcessInstance.ProcessActivityInstance.FindByActivityInstanceId(Convert.ToString(ActivityInstanceId));
            ParticipantsResolver resolver = new ParticipantsResolver(activity, resultParticipants, BusinessId, WorkflowParameter);
            // A null BaseOrganizationId column is passed on as null.
            string baseOrgId = curActivityInstRow.IsBaseOrganizationIdNull() ? null : curActivityInstRow.BaseOrganizationId;
            resolver.Resolve(CurrentParticipant as User, baseOrgId, CurrentActivity);
        }

        void WorkflowProcess_OnEnd(object sender, EventArgs e)
        {
            // WorkflowEnd subscribers run before the end plugins. Process-level plugins are keyed
            // by the process id alone.
            if (WorkflowEnd != null)
                WorkflowEnd(sender, e);
            if (IsExecPlugin)
            {
                //执行插件
                string[] keys = new string[] { WorkflowProcess.Id };
                ProcessEventContext plugincontext = new ProcessEventContext()
                {
                    BusinessId = BusinessId,
                    XPDLAction = XPDLAction.OnWorkFlowEnd,
                    EventTransaction = GeneralTransaction,
                    User = this.CurrentParticipant as User,
                    Params = WorkflowParameter
                };
                PluginFactory.ExecutePlugin(keys, EventRuleType.WorkflowEvent, sender, plugincontext);
                PluginFactory.ExecuteGlobalPlugin(EventRuleType.WorkflowEvent, sender, plugincontext);
            }
        }

        void WorkflowProcess_OnStart(object sender, EventArgs e)
        {
            if (WorkflowStart != null)
                WorkflowStart(sender, e);
            // CreateWorkflowProcess also calls this start-plugin routine, so both paths build the
            // same kind of start context.
            ExecuteWorkflowStartPlugin(sender);
        }

        private void ExecuteWorkflowStartPlugin(object sender)
        {
            // TriggerBizId is set only in this context, among all the plugin contexts this class
            // builds.
            if (IsExecPlugin)
            {
                //执行插件
                string[] keys = new string[] { WorkflowProcess.Id };
                ProcessEventContext plugincontext = new ProcessEventContext()
                {
                    TriggerBizId = this.TriggerBizId,
                    BusinessId = BusinessId,
                    XPDLAction = XPDLAction.OnWorkFlowStart,
                    EventTransaction = GeneralTransaction,
                    User = this.CurrentParticipant as User,
                    Params = WorkflowParameter
                };
                PluginFactory.ExecutePlugin(keys, EventRuleType.WorkflowEvent, sender, plugincontext);
                PluginFactory.ExecuteGlobalPlugin(EventRuleType.WorkflowEvent, sender, plugincontext);
            }
        }

        void WorkflowProcess_OnSubflowStart(object sender, EventArgs e)
        {
            // sender must be the SubFlow. e is cast through object, so it must really be a
            // DataFields instance, or the cast throws InvalidCastException.
            SubFlow subflow = (SubFlow)sender;

            DataFields dataFields = (DataFields)(object)e;

            // ProcessActivityData is the field that SetWorkflowProcessDataFields fills with a
            // WorkflowData set. The name, form, package and business id for the children come from
            // its first instance row.
            WorkflowData data = ((WorkflowData)dataFields.GetDataFieldById("ProcessActivityData").InitialValue.Item);

            Belbeto.XPDL.Standard.WorkflowProcess subprocess = this.WorkflowProcess;

            // The sub-flow's start activity is looked up in this manager's definition. Its
            // ActivityInstanceId becomes the children's parent activity id.
            Belbeto.XPDL.Standard.Activity startActivity = subprocess.Activities[subflow.StartActivityId];

            string subflowname = data.WorkflowProcessInstance[0].ProcessInstanceName;
            string formId = data.WorkflowProcessInstance[0].FormId;
            // Both parent ids must be GUID text; new Guid throws FormatException on anything else.
            Guid parentPrcInstId = new Guid(data.WorkflowProcessInstance[0].ProcessInstanceId);
            Guid parentActInstId = new Guid(startActivity.ActivityInstanceId);
            string packagname = data.WorkflowProcessInstance[0].PackageName;
            string businessId = data.WorkflowProcessInstance[0].BusinessId;

            // Each child runs the process whose id equals subflow.Id in the same package. The
            // constructor stores the parent ids uppercased.
            WorkflowProcessManager wfmanager = new WorkflowProcessManager(parentPrcInstId, parentActInstId, packagname, subflow.Id, businessId);
            wfmanager.FormId = formId;
            // The child name is the parent instance name with (子流程) appended; for example, a
            // parent named X gives X(子流程).
            wfmanager.WorkflowProcessInstanceName = subflowname + "(子流程)";

            // One child instance is created per participant of the start activity, with that
            // participant as creator. CreateSubFlowProcess only adds rows.
            foreach (Participant item in startActivity.Participants)
            {
                wfmanager.CurrentParticipant = item;
                wfmanager.CreateSubFlowProcess();
                // Fresh process and activity instance ids are assigned after each row pair is created, so every
                // participant of the start activity gets its own sub-process instance. All of
                // those rows gather in this one manager's data set and are written together by the
                // single Save below.
                wfmanager.ProcessInstanceId = System.Guid.NewGuid();//子流程复合启动
                wfmanager.ActivityInstanceId = System.Guid.NewGuid();
            }

            // All children are written by one Save, which uses the child manager's own
            // GeneralTransaction. That transaction is not set here.
            wfmanager.Save();
        }

        void WorkflowProcess_OnSubflowEnd(object sender, EventArgs e)
        {
            DataFields dataFields = (DataFields)(object)e;

            // Reads the ended child's data set through the same data field that OnSubflowStart
            // uses.
            WorkflowData data = ((WorkflowData)dataFields.GetDataFieldById("ProcessActivityData").InitialValue.Item);

            // The parent ids were stored uppercased when the child was created, which matches the
            // uppercased query parameter below.
            string pPrcInstId = data.WorkflowProcessInstance[0].ParentProcessInstanceId;
            string pActInstId = data.WorkflowProcessInstance[0].ParentActivityInstanceId;

            #region 查询父流程实例所有子流程的状态
            // This loads every child instance of the same parent, not only the one that just
            // ended. The parent resumes only when none of its other children is still Running or Active.
            string str = string.Format("SELECT PROCESSINSTANCEID,PROCESSSTATUS FROM WORKFLOWPROCESSINSTANCE WHERE PARENTPROCESSINSTANCEID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(str);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                DbType.String, pPrcInstId.ToUpper());

            string[] tablenames = new string[] { "WorkflowProcessInstance" };
            WorkflowData tmpdata = new WorkflowData();
            AppConfig.WorkflowDataBase.LoadDataSet(cmd, tmpdata, tablenames);

            foreach (WorkflowData.WorkflowProcessInstanceRow row in tmpdata.WorkflowProcessInstance)
            {
                if (string.Compare(row.ProcessInstanceId, data.WorkflowProcessInstance[0].ProcessInstanceId, true) == 0)
                    continue;//当前结束的子流程
                // Example: a parent has children A, B and C. If A ends while B is Active, the
                // method returns and the parent waits. If B later ends and C is neither Running
                // nor Active, the loop finishes and the parent resumes. A Created sibling does not
                // block.
                if (row.ProcessStatus == (int)ProcessTypeStatus.Running || row.ProcessStatus == (int)ProcessTypeStatus.Active)
                {
                    return;//尚有一个子流未结束
                }
            }
            #endregion

            //实例化流程
            WorkflowProcessManager pWfMgr = new WorkflowProcessManager(new Guid(pPrcInstId), new Guid(pActInstId));

            // The parent is reopened at the activity instance that started the sub-flows and run
            // on from there. This manager carries only the two ids, so participant, parameters,
            // form id and send type stay at their defaults.
            pWfMgr.OpenWorkflowProcess();
            pWfMgr.RunWorkflow();

        }

        /// <summary>
        /// 设置活动实例的扩展数据
        /// </summary>
        /// <param name="prcInstId">流程实例Id</param>
        /// <param name="actInstId">活动实例Id</param>
        public void SetActivityInstanceExtendData(Guid prcInstId, Guid actInstId)
        {
            string str = null;
            DbCommand cmd = null;

            // Extend rows are loaded into the ActivityInstanceExtend table of the shared data set,
            // which is created first if needed.
            InitializeInstance();

            // Guid.Empty stands for an id not given (FillOpinion passes no process instance id).
            string pid = prcInstId == Guid.Empty ? null : SqlDialectFactory.ConvertGuidToId(prcInstId);
            string actid = actInstId == Guid.Empty ? null : SqlDialectFactory.ConvertGuidToId(actInstId);

            // A process id takes precedence and loads the extend rows of every activity in that
            // instance. The activity id selects rows for one activity instance only when no
            // process id is given.
            if (!string.IsNullOrEmpty(pid))
            {
                str = string.Format("SELECT * FROM ACTIVITYINSTANCEEXTEND WHERE PROCESSINSTANCEID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(str);
                AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, pid.ToUpper());
            }
            else if (!string.IsNullOrEmpty(actid))
            {
                str = string.Format("SELECT * FROM ACTIVITYINSTANCEEXTEND WHERE ACTIVITYINSTANCEID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(str);
                AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, actid.ToUpper());
            }

            //加载
            string[] tablenames = new string[] { "ACTIVITYINSTANCEEXTEND" };
            AppConfig.WorkflowDataBase.LoadDataSet(cmd, workflowProcessInstance, tablenames);
        }

        /// <summary>
        /// 打开流程
        /// </summary>
        public void OpenWorkflowProcess()
        {
            // Uses the lazy properties, so a manager without ids generates new ones; the load
            // below then finds no instance and throws.
            OpenWorkflowProcess(ProcessInstanceId, ActivityInstanceId);
        }

        /// <summary>
        /// 打开流程
        /// </summary>
        /// <param name="processInstanceId"></param>
        /// <param name="activityInstanceId"></param>
        public void OpenWorkflowProcess(Guid processInstanceId, Guid activityInstanceId)
        {
            // Loading must happen before the data fields are built, because
            // SetWorkflowProcessDataFields passes WorkflowProcessInstance, CurrentParticipant,
            // UserChoice, ConditionDataSet and WorkflowBaseOrganizations as they are at this
            // moment. Set those properties before opening.
            ProcessInstanceId = processInstanceId;
            ActivityInstanceId = activityInstanceId;
            SetWorkflowProcessData();
            SetWorkflowProcessDataFields();
            // Stamps the definition with the instance id, for code that reads
            // WorkflowProcess.ProcessInstanceId.
            WorkflowProcess.ProcessInstanceId = SqlDialectFactory.ConvertGuidToId(ProcessInstanceId);
        }


        /// <summary>
        /// 设置当前流程的数据，流程实例，活动实例等数据
        /// </summary>
        public void SetWorkflowProcessData()
        {
            InitializeInstance();
            string str = null;

            DbCommand cmd = null;
            // Both tables are read by one command, with activity rows newest first by
            // RECEIVEDATETIME. SQL Server and MySQL run two statements in one batch, Oracle
            // returns two cursors from a PL/SQL block, and any other dialect throws
            // NotImplementedException.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                str = string.Format("SELECT * FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID={0};" +
                                    "SELECT * FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID={0} ORDER BY RECEIVEDATETIME DESC"
                                    , SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(str);
                AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {

                str = string.Format("Begin OPEN :w for SELECT * FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID={0};" +
                                               "OPEN :a for SELECT * FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID={0} ORDER BY RECEIVEDATETIME DESC;End;"
                                               , SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(str);
                AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));
                Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase database = AppConfig.WorkflowDataBase
                    as Microsoft.Practices.EnterpriseLibrary.Data.Oracle.OracleDatabase;

                // Output cursor parameters named w and a match the :w and :a cursors opened in the
                // block.
                database.AddParameter((System.Data.OracleClient.OracleCommand)cmd, "w", System.Data.OracleClient.OracleType.Cursor, 0, ParameterDirection.Output, true, 0, 0, string.Empty, DataRowVersion.Default, System.DBNull.Value);
                database.AddParameter((System.Data.OracleClient.OracleCommand)cmd, "a", System.Data.OracleClient.OracleType.Cursor, 0, ParameterDirection.Output, true, 0, 0, string.Empty, DataRowVersion.Default, System.DBNull.Value);

            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
               str = string.Format("SELECT * FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID={0};" +
                                    "SELECT * FROM PROCESSACTIVITYINSTANCE WHERE PROCESSINSTANCEID={0} ORDER BY RECEIVEDATETIME DESC"
                                    , SqlDialectFactory.DBDialectInstance.ParameterIdFlag); 
                cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(str);
                AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(processInstanceId));
            }
            else
            {
                throw new NotImplementedException("此数据库没有实现。");
            }
            string[] tablenames = new string[] { "WorkflowProcessInstance", "ProcessActivityInstance" };
            // Table names follow the order of the result sets, so the first result set fills
            // WorkflowProcessInstance and the second fills ProcessActivityInstance.
            DataBaseExtend.LoadScopeDataSet(AppConfig.WorkflowDataBase, cmd, workflowProcessInstance, tablenames);

            // An unknown instance id ends here with ArgumentException.
            if (WorkflowProcessInstance.WorkflowProcessInstance.Count == 0)
                throw new ArgumentException("没有找到流程实例信息。");

            // The loaded status becomes the cached field that CurrentActivity and RunWorkflow
            // depend on.
            workflowProcessStatus = (ProcessTypeStatus)WorkflowProcessInstance.WorkflowProcessInstance[0].ProcessStatus;

        }

        /// <summary>
        /// 设置环节运行状态。
        /// </summary>
        public void SetWorkflowProcessDataFields()
        {
            // Replaces any existing data fields with five fields built from current property
            // values. The field names are fixed strings, and the sub-flow handlers read
            // ProcessActivityData back.
            WorkflowProcess.DataFields = new DataFields();
            DataField currenParticipant = new DataField("CurrentParticipant", new ExpressionType("CurrentParticipant", CurrentParticipant));
            DataField processActivityData = new DataField("ProcessActivityData", new ExpressionType("ProcessActivityData", WorkflowProcessInstance));
            DataField participantChoice = new DataField("ParticipantChoice", new ExpressionType("ParticipantChoice", UserChoice));
            DataField businessData = new DataField("BusinessData", new ExpressionType("BusinessData", ConditionDataSet));
            DataField baseOrgazationId = new DataField("BaseOrganizationId", new ExpressionType("BaseOrganizationId", WorkflowBaseOrganizations));

            WorkflowProcess.DataFields.Add(currenParticipant);
            WorkflowProcess.DataFields.Add(processActivityData);
            WorkflowProcess.DataFields.Add(participantChoice);
            WorkflowProcess.DataFields.Add(businessData);
            WorkflowProcess.DataFields.Add(baseOrgazationId);
        }

        #endregion

        /// <summary>
        /// 得到实例id
        /// </summary>
        /// <param name="prcInstId"></param>
        /// <returns></returns>
        public static ProcessInstance GetProcessInstance(string prcInstId)
        {
            // Queries through the dialect helper with a named id parameter and returns the first
            // match, or null. The id is passed as given, without the uppercasing that
            // GetProcessInstanceData applies.
            string sql = AppConfig.WfDBDialect.FormatSql("SELECT PROCESSINSTANCEID,FormId FROM WorkflowProcessInstance WHERE ProcessInstanceId={0}", "id");
            return Belbeto.SqlDialect.SqlDialectDapper.Query<ProcessInstance>(AppConfig.WfDBDialect, sql, new { id = prcInstId }).FirstOrDefault();
        }

        /// <summary>
        /// 获取指定流程实例的相关数据记录
        /// </summary>
        public static WorkflowData.WorkflowProcessInstanceRow GetProcessInstanceData(string prcInstId)
        {
            // An empty id throws ArgumentException, while a missing instance returns null.
            if (string.IsNullOrEmpty(prcInstId))
            {
                throw new ArgumentException("PrcInstId is Null");
            }
            string sql = string.Format("SELECT * FROM WORKFLOWPROCESSINSTANCE WHERE PROCESSINSTANCEID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, prcInstId.ToUpper());
            //加载
            string[] tablenames = new string[] { "WorkflowProcessInstance" };
            WorkflowData data = new WorkflowData();
            AppConfig.WorkflowDataBase.LoadDataSet(cmd, data, tablenames);
            if (data.WorkflowProcessInstance.Rows.Count > 0)
                return data.WorkflowProcessInstance.Rows[0] as WorkflowData.WorkflowProcessInstanceRow;
            else
                return null;
        }

        /// <summary>
        /// 通过业务数据Id 获得Workflow中创建的相关联的 ProcessInstanceId
        /// </summary>
        /// <param name="businessId"></param>
        /// <returns></returns>
        public static List<Guid> GetProcessInstanceId(string businessId)
        {
            // Matches on the uppercased business id. A null businessId fails at ToUpper with
            // NullReferenceException, and no match returns an empty list.
            string sql = string.Format("SELECT PROCESSINSTANCEID FROM WORKFLOWPROCESSINSTANCE WHERE BUSINESSID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(sql);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, businessId.ToUpper());
            

            List<Guid> listprialiginstid = new List<Guid>();

            using (DataTable dt = AppConfig.WorkflowDataBase.ExecuteDataSet(cmd).Tables[0])
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each stored id must be GUID text; new Guid throws FormatException on
                    // anything else.
                    Guid pir = new Guid(dr["ProcessInstanceId"].ToString());
                    listprialiginstid.Add(pir);
                }
            }


            return listprialiginstid;
        }
        public void DeleteProcess(Belbeto.XPDL.Standard.WorkflowProcess process)
        {
            // Only sets PROCESSSTATUS of the instance row to 3; no rows are removed and the
            // in-memory data set is not updated. process.ProcessInstanceId must be GUID text and
            // is reformatted through ConvertGuidToId.
            string str = string.Format("UPDATE WORKFLOWPROCESSINSTANCE SET PROCESSSTATUS=3 WHERE PROCESSINSTANCEID={0}", SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
            DbCommand cmd = AppConfig.WorkflowDataBase.GetSqlStringCommand(str);
            AppConfig.WorkflowDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(new Guid(process.ProcessInstanceId)));
            
            // Runs inside GeneralTransaction when one is set, otherwise as a standalone command.
            if (GeneralTransaction == null)
            {
                AppConfig.WorkflowDataBase.ExecuteNonQuery(cmd);
            }
            else
            {
                AppConfig.WorkflowDataBase.ExecuteNonQuery(cmd, GeneralTransaction);
            }
            
            //执行插件
            if (IsExecPlugin)
            {
                // Delete plugins are keyed by the id of the process passed in, not by this
                // manager's cached definition.
                string[] keys = new string[] { process.Id };
                ProcessEventContext plugincontext = new ProcessEventContext()
                {
                    BusinessId = BusinessId,
                    XPDLAction = XPDLAction.OnWorkFlowDeleted,
                    EventTransaction = GeneralTransaction,
                    User = this.CurrentParticipant as User,
                    Params = WorkflowParameter
                };
                PluginFactory.ExecutePlugin(keys, EventRuleType.WorkflowEvent, process, plugincontext);
                PluginFactory.ExecuteGlobalPlugin(EventRuleType.WorkflowEvent, process, plugincontext);
            }
        }

        /// <summary>
        /// Static cache, filled on the first read of ExtendIsOn and kept for the application
        /// domain, so later changes to the setting are not seen.
        /// </summary>
        private static bool? extendIsOn = null;

        /// <summary>
        /// 是否启用流程的扩展功能
        /// </summary>
        public static bool ExtendIsOn
        {
            get
            {
                if (extendIsOn == null)
                {
                    // A missing or empty setting gives true. Values such as "True" or "false"
                    // parse as written. An unparseable value such as "yes" makes TryParse output
                    // false, so the extension is off.
                    string strIsOn = System.Configuration.ConfigurationManager.AppSettings["ExtendIsOn"];
                    bool isOn = true;
                    if (!string.IsNullOrEmpty(strIsOn))
                    {
                        bool.TryParse(strIsOn, out isOn);
                        extendIsOn = isOn;
                    }
                    else
                    {
                        extendIsOn = true; //默认开启
                    }
                }
                return extendIsOn.Value;
            }
        }

        /// <summary>
        /// 保存处理意见
        /// </summary>
        public void FillOpinion()
        {

            try
            {
                // Any failure in this method, including this check, is rethrown wrapped in an
                // Exception whose inner exception is the cause.
                if (workflowProcessInstance == null)
                    throw new Exception("流程尚未实例化");
                // Without an opinion, nothing is written.
                if (WorkOpinion == null) return;

                // With extensions on, the opinion goes into the ActivityInstanceExtend row of the
                // current activity instance; otherwise it goes into columns of the
                // ProcessActivityInstance row.
                if (ExtendIsOn)
                {
                    //保存到流程活动实例扩展表中
                    this.SetActivityInstanceExtendData(Guid.Empty, ActivityInstanceId);

                    // The first loaded extend row is reused. If none exists, a new row keyed by
                    // the activity and process instance ids is added.
                    var dt = WorkflowProcessInstance.ActivityInstanceExtend;
                    DataRow existRow = null;
                    if (dt.Rows.Count > 0)
                    {
                        existRow = dt.Rows[0];
                    }
                    else
                    {
                        existRow = dt.NewRow();
                        existRow["ActivityInstanceId"] = SqlDialectFactory.ConvertGuidToId(ActivityInstanceId);
                        existRow["ProcessInstanceId"] = SqlDialectFactory.ConvertGuidToId(ProcessInstanceId);
                        dt.Rows.Add(existRow);
                    }

                    //保存数字签名、处理意见和审批结果
                    if (WorkOpinion.DigitalSign != string.Empty)
                    {
                        // Only values other than the empty string overwrite the row, so a partial
                        // opinion keeps the sign, content or result stored earlier.
                        existRow["DigitalSignString"] = WorkOpinion.DigitalSign;
                    }
                    if (WorkOpinion.Content != string.Empty)
                    {
                        existRow["OpinionContent"] = WorkOpinion.Content;//填充处理意见
                    }
                    if (WorkOpinion.ApproveResult != string.Empty)
                    {
                        existRow["ApproveResult"] = WorkOpinion.ApproveResult;
                    }

                    // Only the extend table is written, inside GeneralTransaction.
                    AppConfig.WorkflowDataBase.UpdateDataSet(WorkflowProcessInstance, dt.TableName, dt.TableName, GeneralTransaction);
                }
                else
                {
                    // Without extensions, the opinion is written only when the current activity
                    // row is loaded. Content and title are overwritten there, an empty sign clears
                    // DigitalSignature to DBNull, and Save then writes both tables.
                    DataRow[] curRows = WorkflowProcessInstance.Tables["ProcessActivityInstance"].Select(String.Format("ActivityInstanceId ='{0}'", ActivityInstanceId));
                    if (curRows.Length > 0)
                    {
                        curRows[0]["OpinionContent"] = WorkOpinion.Content;//填充处理意见
                        curRows[0]["OpinionTitle"] = WorkOpinion.Title;
                        if (WorkOpinion.DigitalSign == string.Empty)
                        {
                            curRows[0]["DigitalSignature"] = System.DBNull.Value;
                        }
                        else
                        {
                            curRows[0]["DigitalSignature"] = WorkOpinion.DigitalSign;
                        }
                        //持久化
                        Save();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("保存处理意见时发生错误", ex);
            }
        }

        /// <summary>
        /// 强制结束流程
        /// 执行结果：
        /// 1.流程定义状态为完成；
        /// 2.流程活动实例为完成，必须记录日志（到流程日志表WORKFLOWPROCESSLOG）；
        /// 3.移除待办用户（USERWORKINGON）；
        /// </summary>
        public void ForceProcessFinish()
        {

            // Loads the instance row so the definition can be found from its package and process
            // id.
            SetWorkflowProcessInstanceData();
            // The first end activity of the definition supplies the uppercased id and the name
            // passed to the stored procedure with the instance id.
            var lastAct = WorkflowProcess.GetEndActivity()[0];
            using (DBTransScope dtm = new DBTransScope())
            {
                // The procedure and the plugins share the scope's transaction, so a failing plugin
                // triggers a rollback of the procedure's work too. Plugins run here whatever
                // IsExecPlugin is.
                dtm.BeginTrans(AppConfig.WorkflowDataBase);
                try
                {
                    var trans = DBTransScope.DBTrans;

                    AppConfig.WorkflowDataBase.ExecuteNonQuery(trans, "P_WF_FORCEPROCESSFINISH", SqlDialectFactory.ConvertGuidToId(ProcessInstanceId)
                       , lastAct.Id.ToUpper(), lastAct.Name);
                    //执行插件
                    string[] keys = new string[] { WorkflowProcess.Id };
                    ProcessEventContext plugincontext = new ProcessEventContext()
                    {
                        BusinessId = BusinessId,
                        XPDLAction = XPDLAction.OnWorkFlowForceFinish,
                        EventTransaction = trans,
                        User = this.CurrentParticipant as User,
                        Params = WorkflowParameter
                    };
                    PluginFactory.ExecutePlugin(keys, EventRuleType.WorkflowEvent, WorkflowProcess, plugincontext);
                    PluginFactory.ExecuteGlobalPlugin(EventRuleType.WorkflowEvent, WorkflowProcess, plugincontext);
                    // Commits only after every plugin has returned.
                    dtm.Commit();
                }
                catch (Exception ex)
                {
                    // Any exception from the procedure or a plugin rolls back the scope and is
                    // rethrown.
                    dtm.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 结束所有的等待汇合的活动
        /// </summary>
        /// <param name="joinXORActivity">XOR汇聚节点</param>
        public void AbortJoinActivities(Activity joinXORActivity)
        {
            DateTime dt = DateTime.Now;

            // Join activities outside any activity set are looked up with an empty set id.
            string activitysetid = joinXORActivity.ActivitySetOwner == null ? string.Empty : joinXORActivity.ActivitySetOwner.Id;
            // GetJoinActivities supplies the activities whose running instances are closed below.
            Activities abortActivities = WorkflowProcess.GetJoinActivities(activitysetid, joinXORActivity.Id, false);
            WorkflowData.ProcessActivityInstanceRow[] pairInstanceRow = null;

            foreach (Activity activity in abortActivities)
            {
                // Inside nested activity sets, rows are also matched on ActivityLevelCode, so only
                // instances at the join's level are closed. For example, a join with level code L
                // closes rows of activity A only where ActivityLevelCode is L.
                if (!string.IsNullOrEmpty(joinXORActivity.LevelCode))
                {
                    pairInstanceRow = (WorkflowData.ProcessActivityInstanceRow[])WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityId='" + activity.Id + "' And ActivityLevelCode='" + joinXORActivity.LevelCode + "'");
                }
                else
                {
                    pairInstanceRow = (WorkflowData.ProcessActivityInstanceRow[])WorkflowProcessInstance.ProcessActivityInstance.Select("ActivityId='" + activity.Id + "'");
                }

                foreach (WorkflowData.ProcessActivityInstanceRow row in pairInstanceRow)
                {
                    //将状态打开还在运行的设置为完成
                    if (row.ActivityStatus == (int)ActivityStatus.Open_running)
                    {
                        // Only Open_running rows change, to End_not_terminated with one shared
                        // finish time. The changes stay in memory until a Save, which RunWorkflow
                        // performs after Run.
                        row.FinishDateTime = dt;
                        row.ActivityStatus = (int)ActivityStatus.End_not_terminated;
                    }
                }
            }

        }

        /// <summary>
        /// 按指定的顺序完成环节
        /// </summary>
        /// <param name="activity"></param>
        public void SetActivityEnd(Activity activity)
        {
            DateTime dt = DateTime.Now;
            // Selects every row with the activity's sequence id. Open_running rows become
            // End_not_terminated with a shared finish time, and nothing is saved here.
            WorkflowData.ProcessActivityInstanceRow[] pairInstanceRow = (WorkflowData.ProcessActivityInstanceRow[])WorkflowProcessInstance.ProcessActivityInstance.Select("ActivitySequenceId='" + activity.ActivitySequenceId + "'");
            foreach (WorkflowData.ProcessActivityInstanceRow row in pairInstanceRow)
            {
                //将状态打开还在运行的设置为完成
                if (row.ActivityStatus == (int)ActivityStatus.Open_running)
                {
                    row.FinishDateTime = dt;
                    row.ActivityStatus = (int)ActivityStatus.End_not_terminated;
                }
            }
        }


        public void Dispose()
        {
            // Disposes the instance data set if one exists. Save and SaveWorkflowInstanceData also
            // dispose it at the end of their using blocks.
            if (this.WorkflowProcessInstance != null)
            {
                this.WorkflowProcessInstance.Dispose();
            }
        }
    }
}
