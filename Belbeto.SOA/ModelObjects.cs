/*
 * Plain data classes for the workflow layer: form definitions, per-activity alert settings,
 * workflow items, activity and process instances, and approval opinions. Only WorkflowForm and
 * ActivityExCfg carry logic. WorkflowForm can be filled straight from a WorkflowFormDefinition
 * row, which is how the factory builds its cached form list. ActivityExCfg supplies the key the
 * factory uses to cache alert settings in MemoryCache. The other classes are property bags with no
 * behaviour of their own.
 */
using System;
using System.Data;
using Belbeto.Configuration;
using Belbeto.Portal;
using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;
using System.Linq;

namespace Belbeto.SOA
{     
    /// <summary>
    /// One form definition. The DataRow constructor fills it from a WorkflowFormDefinition row, and
    /// WorkflowFactory keeps a static list of these for lookups by dictionary and module.
    /// </summary>
    public class WorkflowForm
    {
        /// <summary>
        /// Page name for form detail links. BuildActivityUrl and BuildNewProcessUrl in the factory
        /// write the same name as a literal rather than reading this constant.
        /// </summary>
        public const string FormShowPage = "FormDetail.aspx";//表单显示页

        /// <summary>
        /// 获取或设置业务系统目录的标识号
        /// </summary>
        /// <returns></returns>
        public string ObjectId { get; set; }        
        /// <summary>
        /// 获取或设置应用系统标识号
        /// </summary>
        public string AppFlag { get; set; }         
        /// <summary>
        /// 获取或设置模块标识号
        /// </summary>
        public string ModuleId { get; set; }
        /// <summary>
        /// 获取或设置字典标识号
        /// </summary>
        public Guid DictId { get; set; }
        /// <summary>
        /// 获取或设置表单标识号
        /// </summary>
        public string FormID { get; set; }
        /// <summary>
        /// 获取或设置表单名称
        /// </summary>
        public string FormName { get; set; }        
        /// <summary>
        /// 获取或设置表单编号
        /// </summary>
        public string FormCode { get; set; }
        /// <summary>
        /// 获取或设置包名
        /// </summary>
        public string PackageName { get; set; }     
        /// <summary>
        /// 获取或设置流程标识
        /// </summary>
        public string XPDLID { get; set; }
        /// <summary>
        /// 获取或设置表单类型
        /// </summary>
        public string FormType { get; set; }     
        /// <summary>
        /// 获取或设置表单的超链接
        /// </summary>
        public string FormURI { get; set; }      
        /// <summary>
        /// 获取或设置表单封面URL
        /// </summary>
        public string FormCover { get; set; }
        /// <summary>
        /// 获取或设置排序标识
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 是否InfoPath表单
        /// </summary>
        public int IsXForm { get; set; }
        /// <summary>
        /// 获取或设置是否为所有人可见
        /// </summary>
        public int IsPublic { get; set; }
        /// <summary>
        /// 是否为集成表单
        /// </summary>
        public int AppAcl { get; set; }
        /// <summary>
        /// 获取或设置表单启动模式
        /// </summary>
        public int StartMode { get; set; }
        /// <summary>
        /// 表单类型索引，区分“{'typeid':'","{'sort':","{'id':'","{'ord':"
        /// </summary>
        public int TypeIndex { get; set; }
        /// <summary>
        /// 获取或设置主版本号（自定义表单）
        /// </summary>
        public string PrimaryVersion { get; set; }
        /// <summary>
        /// 获取或设置次版本号（自定义表单）
        /// </summary>
        public string MinorVersion { get; set; }
        /// <summary>
        /// 得到或设置表单状态：0-表单变更 1-原来表单
        /// </summary>
        public int Flag { get; set; }

        /// <summary>
        /// Read takes the value 1 by implicit numbering after UnRead = 0.
        /// </summary>
        public enum FormReadFlag { UnRead = 0, Read }
        /// <summary>
        /// 得到或设置表单引用的背景数据对象标识(自定义表单)
        /// </summary>
        public string BDDataSource { get; set; }

        /// <summary>
        /// Set by the DataRow constructor only when the row has an IsDirectCreate column holding a
        /// value; otherwise it stays 0.
        /// </summary>
        public int IsDirectCreate { get; set; }

        /// <summary>
        /// 流程版本管理所用字段（表单申请为0）
        /// </summary>
        public int VersionState { get; set; }
        /// <summary>
        /// 流程版本管理所用字段（表单申请为0）
        /// </summary>
        public string VersionId { get; set; }

        /// <summary>
        /// Stays null unless the source row has a FormIcon column with a non-null value.
        /// </summary>
        public string FormIcon { get; set; }

        /// <summary>
        /// Leaves every property at its default, so string properties are null and int properties
        /// are 0.
        /// </summary>
        public WorkflowForm()
        {

        }
        /// <summary>
        /// The columns ObjectId through Flag are read unconditionally, so the row's table must
        /// contain all of them or the indexer throws. The last six are read only when their column
        /// exists, which lets narrower result sets be mapped too. Convert.ToString turns a DBNull
        /// into an empty string, so those text properties become "" rather than null.
        /// </summary>
        public WorkflowForm(DataRow row)
        {
            // Upper-cased so that later comparisons see one letter case; a lower-case GUID string
            // read from the database is stored in capitals.
            ObjectId = Convert.ToString(row["ObjectId"]).ToUpper();            
            FormID = Convert.ToString(row["FormID"]);
            FormName = Convert.ToString(row["FormName"]);
            FormCode = Convert.ToString(row["FormCode"]);
            PackageName = Convert.ToString(row["PackageName"]);
            XPDLID = Convert.ToString(row["XPDLID"]);
            FormType = Convert.ToString(row["FormType"]);
            FormURI = Convert.ToString(row["FormURI"]);
            FormCover = Convert.ToString(row["FormCover"]);
            // Null Sort, IsXForm, AppAcl and Flag values leave the property at 0 instead of
            // failing in Convert.ToInt16.
            if (row["Sort"] != DBNull.Value)
                Sort = Convert.ToInt16(row["Sort"]);
			if (row["IsXForm"] != DBNull.Value)
                IsXForm = Convert.ToInt16(row["IsXForm"]);
            BDDataSource = Convert.ToString(row["BDDataSource"]);
			// Read without a DBNull check, so IsPublic must hold a value in every row;
			// Convert.ToInt16 throws InvalidCastException on DBNull.
			IsPublic = Convert.ToInt16(row["IsPublic"]);
            if (row["AppAcl"] != DBNull.Value)
                AppAcl = Convert.ToInt16(row["AppAcl"]);
            ModuleId = Convert.ToString(row["ModuleId"]);
            // The version strings stay null on DBNull rather than becoming "". BuildNewProcessUrl
            // joins them with "|", so two nulls give "|".
            if (row["PrimaryVersion"] != DBNull.Value)
                PrimaryVersion = Convert.ToString(row["PrimaryVersion"]);
            if (row["MinorVersion"] != DBNull.Value)
                MinorVersion = Convert.ToString(row["MinorVersion"]);
            if (row["Flag"] != DBNull.Value)
                Flag = Convert.ToInt16(row["Flag"]);
            // Each optional column is checked twice: first that the table has it, then that this
            // row's value is not null.
            if (row.Table.Columns.Contains("IsDirectCreate"))
            {
                if (row["IsDirectCreate"] != DBNull.Value)
                    IsDirectCreate = Convert.ToInt16(row["IsDirectCreate"]);
            }
            if (row.Table.Columns.Contains("StartMode"))
            {
                if (row["StartMode"] != DBNull.Value)
                    StartMode = Convert.ToInt16(row["StartMode"]);
            }
            if (row.Table.Columns.Contains("VersionState"))
            {
                if (row["VersionState"] != DBNull.Value)
                    VersionState = Convert.ToInt16(row["VersionState"]);
            }
            if (row.Table.Columns.Contains("VersionId"))
            {
                if (row["VersionId"] != DBNull.Value)
                    VersionId = Convert.ToString(row["VersionId"]);
            }
            if (row.Table.Columns.Contains("FormIcon"))
            {
                if (row["FormIcon"] != DBNull.Value)
                    FormIcon = Convert.ToString(row["FormIcon"]);
            }
            if (row.Table.Columns.Contains("AppFlag"))
            {
                if (row["AppFlag"] != DBNull.Value)
                    AppFlag = Convert.ToString(row["AppFlag"]);
            } 
        }
    }

    /// <summary>
    /// Work time and pre-alert settings for one activity of a process on a given form, read from
    /// and written to the ActivityExCfg table.
    /// </summary>
    public class ActivityExCfg : ICacheObject
    {        
        public string ProcessId { get; set; }        
        public string ActivityId { get; set; }        
        public string FormId  { get; set; }        
        public decimal? WorkTime { get; set; }        
        public decimal? PreAlert { get; set; }        
        public int Flag { get; set; }

        /// <summary>
        /// ProcessId followed by FormId, with no ActivityId. Every activity of the same process and
        /// form therefore shares one cache entry: ProcessId "P1" with FormId "7" gives "P17". That
        /// entry holds the whole list loaded by GetAllAlertCfg.
        /// </summary>
        public string CacheKey
        {
            get { return ProcessId + FormId; }
        }
    }

    /// <summary>
    /// 工作流项目
    /// </summary>
    public class WorkflowItem
    {
        public string ObjectId { get; set; }
        public string PackageName { get; set; }
        public string ProcessId { get; set; }
        public string WorkflowName { get; set; }
    }

    /// <summary>
    /// One activity instance of a running process, covering participant, deputy, timing and alert
    /// fields.
    /// </summary>
    public class ActivityInstance
    {
        public string ActivityInstanceId { get; set; }
        public string ActivitySequenceId { get; set; }
        public string ProcessInstanceId { get; set; }
        public string ParentInstanceId { get; set; }
        public string ActivityId { get; set; }
        public string ActivityName { get; set; }
        public int ActivityStatus { get; set; }
        public string ActivitySetId { get; set; }
        public string ActivitySetInstanceId { get; set; }
        public string ActivityLevelCode { get; set; }
        public string ActivityType { get; set; }
        public string PartId { get; set; }
        public string PartName { get; set; }
        public string PartOrganizationId { get; set; }
        public string PartOrganizationName { get; set; }
        public string DeputyId { get; set; }
        public string DeputyName { get; set; }
        public DateTime ReceiveDateTime { get; set; }
        public DateTime ReadDateTime { get; set; }
        public DateTime FinishDateTime { get; set; }
        public string BaseOrganizationId { get; set; }
        public string DigitalSignature { get; set; }
        public DateTime DeadLine { get; set; }
        public DateTime AlertDateTime { get; set; }
        public int AlertTimes { get; set; }
        public int AlertInterval { get; set; }

        /// <summary>
        /// Nullable, so an activity with no configured work time or pre-alert can hold null rather
        /// than 0.
        /// </summary>
        public decimal? WorkTime { get; set; }
        public decimal? PreAlert { get; set; }

        /// <summary>
        /// PackageName与BaseUserId不能数据库中不能为空
        /// </summary>
        public string ExtendedAttribute { get; set; }
    }

    /// <summary>
    /// One running or finished process instance, linked to its form, its creator and, through the
    /// Parent ids, to a parent instance.
    /// </summary>
    public class ProcessInstance
    {
        public string ProcessInstanceId { get; set; }
        public string ProcessInstanceName { get; set; }
        public string ParentProcessInstanceId { get; set; }
        public string ParentActivityInstanceId { get; set; }
        public string PackageName { get; set; }
        public string ProcessId { get; set; }
        public string ProcessName { get; set; }
        public string FormId { get; set; }
        public string PriorityLevel { get; set; }
        public string SecretLevel { get; set; }
        public string CreatorId { get; set; } 
        public string CreatorName { get; set; }
        public string CreatorOrganizationId { get; set; }
        public string CreatorOrganizationName { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime FinishDateTime { get; set; }
        public string BusinessId { get; set; }
        public string DocumentUrl { get; set; }
        public int ProcessStatus { get; set; }
        public DateTime LastRunDate { get; set; }
    }

    /// <summary>
    /// 审批意见
    /// </summary>
    [Serializable]
    public class WorkItemOpinion
    {
        /// <summary>
        /// Backing fields for the four properties below. With [Serializable] the fields, not the
        /// properties, are what gets serialized.
        /// </summary>
        private string title,content,userLoginId,digitalSign; 
        public string Title { get { return title; } set { title = value; } }
        public string Content { get { return content; } set { content = value; } }
        public string UserLoginId { get { return userLoginId; } set { userLoginId = value; } }
        public string DigitalSign { get { return digitalSign; } set { digitalSign = value; } }
        //用于电子签章
        public string ApproveResult { get; set; }
    }
}
