/*
 * Data classes describing the action a trigger performs. The trigger code serializes them to and
 * from XML. A base class holds settings shared by every action, and three subclasses add the
 * fields for starting a workflow, forwarding a form and sending messages.
 */
using System;
using System.Collections.Generic;
using Belbeto.XPDL.Common;
using System.Xml.Serialization;

namespace Belbeto.SOA
{
    [Serializable]
    public class Feature
    {
        /// <summary>
        /// QuoteActivities starts as an empty list, so code that counts or iterates it on a newly
        /// built feature does not meet null.
        /// </summary>
        public Feature() {
            this.QuoteActivities = new List<string>();
        }

        /// <summary>
        /// 是否使用执行表单的任务参与者。比如，提交表单的提交人即处理环节的操作者，若启动传阅环节，传阅人也默认以为提交人。
        /// </summary>
        public bool IsActualTaskUser { get; set; }

        /// <summary>
        /// 该功能引用的环节列表
        /// </summary>
        public List<string> QuoteActivities{ get; set; }

    }

    /// <summary>
    /// DesializeWFFeature reads FormId, PackageName and XpdlId directly from the XML and overwrites
    /// whatever the serializer produced for them.
    /// </summary>
    [Serializable]
    public class CreateWorkflowFeature : Feature
    {
        public string FormId { get; set; }
        public string PackageName{ get; set; }
        public string XpdlId { get; set; }
        public bool CreateForCurrUser { get; set; }
        public bool IgnoreConditionRule { get; set; }
        public string BusinessName { get; set; }
        public bool NewBussiness { get; set; }
    }

    [Serializable]
    public class ForwardFormFeature :Feature
    {
    }

    [Serializable]
    public class MessageFeature : Feature
    { 
        public List<MessageType> Types { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }
}
