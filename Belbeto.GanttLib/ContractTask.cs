/*
 * Holds one task of a project plan as a data-contract object. It carries scheduling values, its
 * WBS position (parent, level, sort order), flags, an edit status, and child lists of assigned
 * resources, dependency links and custom field values. The resources and dependencies lists are
 * created with the object but exposed through settable properties, so a caller may replace them.
 * AddDependency appends to whatever list Dependencies currently returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbeto.GanttLib
{
    [DataContract]
    public class ContractTask : IEditable
    {
        /// <summary>
        /// Backing field for Status; a task built with new starts as Unchanged.
        /// </summary>
        ContractModifyStatus status = ContractModifyStatus.Unchanged;

        /// <summary>
        /// //任务名称
        /// </summary>
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// //工期
        /// </summary>
        [DataMember]
        public double Effort { get; set; }
        /// <summary>
        /// //结束时间
        /// </summary>
        [DataMember]
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// //任务编号
        /// </summary>
        [DataMember]
        public int TaskCode { get; set; }
        /// <summary>
        /// //计划完成率
        /// </summary>
        [DataMember]
        public double Percent { get; set; }
        /// <summary>
        /// //WBS编号
        /// </summary>
        [DataMember]
        public string WBSCode { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        public Guid ID { get; set; }
        /// <summary>
        /// 父任务Guid
        /// </summary>
        [DataMember]
        public Guid ParentID { get; set; }
        /// <summary>
        /// 同层次中排序
        /// </summary>
        [DataMember]
        public int SortOrder { get; set; }
        /// <summary>
        /// 任务所在WBS中数据
        /// </summary>
        [DataMember]
        public int Level { get; set; }
        /// <summary>
        /// 任务名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// 是否包含子任务
        /// </summary>
        [DataMember]
        public bool HasChild { get; set; }
        /// <summary>
        /// 开始时间        
        /// </summary>
        [DataMember]
        public DateTime? StartTime { get; set; }
        /// <summary>
        /// 是否里程碑任务
        /// </summary>
        [DataMember]
        public bool IsMilestone { get; set; }
        /// <summary>
        /// 是不是WBS任务
        /// </summary>
        [DataMember]
        public bool IsWBS { get; set; }
        /// <summary>
        /// 任务所在项目ID
        /// </summary>
        [DataMember]
        public Guid ProjectID { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [DataMember]
        public ContractModifyStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Created here so that Resources and AddDependency work on a new task without setup; the
        /// setters can swap in another list, including null.
        /// </summary>
        List<ContractResource> resources = new List<ContractResource>();
        List<ContractDependency> dependencies = new List<ContractDependency>();

        /// <summary>
        /// Only CustomFieldValues is set here because it is an auto-property with no initializer;
        /// the other two lists come from their field initializers.
        /// </summary>
        public ContractTask()
        {
            CustomFieldValues = new List<ContractType.CustomFieldValue>();
        }
        /// <summary>
        /// 添加依赖关系
        /// </summary>
        /// <param name="depend"></param>
        public void AddDependency(ContractDependency depend)
        {
            // Appends to the list the Dependencies getter returns, without checking for duplicates
            // or that the link's TaskId matches this task's ID; if Dependencies was set to null
            // this throws NullReferenceException.
            this.Dependencies.Add(depend);
        }

        /// <summary>
        /// 资源
        /// </summary>
        [DataMember]
        public List<ContractResource> Resources
        {
            get { return resources; }
            set { resources = value; }
        }
        /// <summary>
        /// 任务之间的依赖关系
        /// </summary>
        [DataMember]
        public List<ContractDependency> Dependencies
        {
            get { return dependencies; }
            set { dependencies = value; }
        }
        /// <summary>
        /// 自定义属性。用以保存该IBaseService.GetCustomFields返回值类型的属性
        /// </summary>
        [DataMember]
        public List<ContractType.CustomFieldValue> CustomFieldValues { get; set; }
    }
}
