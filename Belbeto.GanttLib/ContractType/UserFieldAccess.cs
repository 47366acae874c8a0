/*
 * Data-contract types that carry a user's read/write access to fields. UserFieldAccess groups
 * access entries for standard properties, matched by property name, and for custom fields, matched
 * by field id; each entry is scoped to a project and holds a FieldAccessLevel.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Belbeto.GanttLib.ContractType
{
    //对标准和自定义属性的设置是，针对项目级别和任务级别
    [DataContract]
    public class UserFieldAccess
    {
        /// <summary>
        /// Set only by the two-argument constructor and not marked DataMember, so they are left out
        /// of the serialized contract; no member shown reads them.
        /// </summary>
        private string projectConfig = string.Empty;
        private string userId = string.Empty;

        public UserFieldAccess()
        { }
        public UserFieldAccess(string userId, string projectConfig)
        {
            this.userId = userId;
            this.projectConfig = projectConfig;
        }
        /// <summary>
        /// 属性名同标准字段列表中的属性名对应。比如Name,EarleyStart等。
        /// 如果为null，则说明使用这类buildIn的基本属性
        /// </summary>
        [DataMember]
        public List<StandardFieldAccess> StandardFieldsAccess { get; set; }
        /// <summary>
        /// 配置的是自定义属性的读写
        /// </summary>
        [DataMember]
        public List<CustomFieldAccess> CustomFieldsAccess { get; set; }
    }

    [DataContract]
    public class StandardFieldAccess
    {
        [DataMember]
        public string PropertyName { get; set; }
        [DataMember]
        public string ProjectId { get; set; }
        [DataMember]
        public FieldAccessLevel AccessLevel { get; set; }
    }

    [DataContract]
    public class CustomFieldAccess
    {
        [DataMember]
        public string FieldId { get; set; }
        [DataMember]
        public string ProjectId { get; set; }
        [DataMember]
        public FieldAccessLevel AccessLevel { get; set; }
    }
}
