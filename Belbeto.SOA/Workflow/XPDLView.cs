/*
 * Data-contract view objects for a process diagram: a common base with id, name, type, open and
 * icon, and derived views for participants, for activities with position and behaviour settings,
 * for transitions with a list of points, and for activity sets with nested children. Serialized
 * member names are the short lowercase strings given in each DataMember. Members marked
 * EmitDefaultValue = false are left out when they hold their type's default (null, false, 0 or the
 * enum's zero value), so a reader must treat a missing key as that default; activityStatus is
 * always written.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;
using System.Runtime.Serialization;

using Belbeto.XPDL.Common;
using Belbeto.XPDL.Standard;

namespace Belbeto.SOA.Workflow
{
    /// <summary>
    /// XPDL元素视图
    /// </summary>
    [DataContract]
    public class XPDLView : IXPDLElement
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Left out of the output when null.
        /// </summary>
        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string Type { get; set; }

        /// <summary>
        /// Left out when false, so a missing "open" key means false.
        /// </summary>
        [DataMember(Name = "open", EmitDefaultValue = false)]
        public bool Open { get; set; }

        /// <summary>
        /// Left out when null.
        /// </summary>
        [DataMember(Name = "icon", EmitDefaultValue = false)]
        public string Icon { get; set; }

        /// <summary>
        /// Nested in XPDLView so every derived view can refer to it simply as Point;
        /// TransitionView's points list uses it. It carries no DataContract attribute, so
        /// data-contract serializers treat it as a plain type and write its public fields X and Y.
        /// </summary>
        public struct Point {
            public int X;
            public int Y;
        }
    }

    /// <summary>
    /// 参与者视图
    /// </summary>
    [DataContract]
    public class ParticipantView : XPDLView
    {
    }

    /// <summary>
    /// 活动视图
    /// </summary>
    [DataContract]
    public class ActivityView : XPDLView
    {
        /// <summary>
        /// Manual is pinned to 0, so StartMode and FinishMode read as Manual on a new ActivityView
        /// until they are set.
        /// </summary>
        public enum StartFinishMode { Manual = 0, Automatic = 1 }

        /// <summary>
        /// ActInstances starts as an empty list so callers can add to it without a null check.
        /// Data-contract deserialization does not run this constructor, so after reading input that
        /// omits "actInstances" the property is null. An empty list is not the default value, so it
        /// is still written despite EmitDefaultValue = false.
        /// </summary>
        public ActivityView() {
            ActInstances = new List<ActInstance>();
        }

        /// <summary>
        /// X
        /// </summary>
        [DataMember(Name = "x")]
        public int X { get; set; }

        /// <summary>
        /// Y
        /// </summary>
        [DataMember(Name = "y")]
        public int Y { get; set; }

        /// <summary>
        /// 执行插件
        /// </summary>
        [DataMember(Name = "performer")]
        public string Performer { get; set; }

        /// <summary>
        /// 参与者
        /// </summary>
        [DataMember(Name = "owner")]
        public string Owner { get; set; }

        /// <summary>
        /// 左迁类型
        /// </summary>
        [DataMember(Name = "jointype")]
        public JoinType JoinType { get; set; }

        /// <summary>
        /// 右迁类型
        /// </summary>
        [DataMember(Name = "splittype")]
        public SplitType SplitType { get; set; }

        /// <summary>
        /// start mode
        /// </summary>
        [DataMember(Name = "startmode")]
        public StartFinishMode StartMode { get; set; }

        /// <summary>
        /// finish mode
        /// </summary>
        [DataMember(Name = "finishmode")]
        public StartFinishMode FinishMode { get; set; }

        /// <summary>
        /// response type
        /// </summary>
        [DataMember(Name = "resptype", EmitDefaultValue = false)]
        public ResponseType ResponseType { get; set; }

        /// <summary>
        /// 任务处理多类型自动选择方式
        /// </summary>
        [DataMember(Name = "choicemode", EmitDefaultValue = false)]
        public UserChoiceMode ChoiceMode { get; set; }

        /// <summary>
        /// 参与者选择，执行角色模式
        /// </summary>
        [DataMember(Name = "exerespmode", EmitDefaultValue = false)]
        public string ExeRespMode { get; set; }

        /// <summary>
        /// 任务优先级
        /// </summary>
        [DataMember(Name = "pri", EmitDefaultValue = false)]
        public string Priority { get; set; }

        /// <summary>
        /// 是否多个参与者
        /// </summary>
        [DataMember(Name = "partmore", EmitDefaultValue = false)]
        public string PartMore { get; set; }

        /// <summary>
        /// 是否允许参与者手动增加
        /// </summary>
        [DataMember(Name = "addparts", EmitDefaultValue = false)]
        public string AddParts { get; set; }

        /// <summary>
        /// 是否起始节点
        /// </summary>
        [DataMember(Name = "isstart", EmitDefaultValue = false)]
        public bool IsStart { get; set; }

        /// <summary>
        /// 是否结束节点
        /// </summary>
        [DataMember(Name = "isend", EmitDefaultValue = false)]
        public bool IsEnd { get; set; }

        /// <summary>
        /// 所属BlockId
        /// </summary>
        [DataMember(Name = "blockId", EmitDefaultValue = false)]
        public string BlockId { get; set; }

        /// <summary>
        /// 当前活动实例（某AcInstId被指派的对象）
        /// </summary>
        [DataMember(Name = "actInstances", EmitDefaultValue = false)]
        public List<ActInstance> ActInstances { get; set; }

        /// <summary>
        /// 活动状态
        /// </summary>
        [DataMember(Name = "activityStatus", EmitDefaultValue = true)]
        public ActivityStatus ActivityStatus { get; set; }
    }

    /// <summary>
    /// 转移视图
    /// </summary>
    [DataContract]
    public class TransitionView : XPDLView
    {
        /// <summary>
        /// Points
        /// </summary>
        [DataMember(Name="points", EmitDefaultValue = false)]
        public List<Point> Points { get; set; }

        /// <summary>
        /// 起
        /// </summary>
        [DataMember(Name = "from")]
        public string From { get; set; }

        /// <summary>
        /// 止
        /// </summary>
        [DataMember(Name = "to")]
        public string To { get; set; }

        /// <summary>
        /// 文本
        /// </summary>
        [DataMember(Name = "text")]
        public string Text { get; set; }

        /// <summary>
        /// 为真时已经迁移通过
        /// </summary>
        [DataMember(Name = "passed")]
        public bool Passed { get; set; }
    }

    /// <summary>
    /// ActivitySet 的 视图
    /// </summary>
    [DataContract]
    public class ActivitySetView : XPDLView
    {
        /// <summary>
        /// 子元素集合
        /// </summary>
        [DataMember(Name = "children", EmitDefaultValue = false)]
        public List<Object> Children { get; set; }
    }
}
