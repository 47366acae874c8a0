/*
 * Object model for an XML configuration. DataConfigs holds project configs, and each ProjectConfig
 * groups lists of typed config sections (tasks, WBS, field access, relations, resources) plus
 * standard and custom field definitions. The section classes add nothing to ConfigBase; their
 * separate types only keep the lists apart. Names, flags and USP settings are written as XML
 * attributes, while lists and nested objects become child elements under XmlSerializer's defaults.
 */
using System.Runtime.Serialization;using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Belbeto.GanttLib.DataConfig
{
    /// <summary>
    /// Root object of the configuration; its list starts empty so a fresh instance can be filled
    /// directly.
    /// </summary>
    public class DataConfigs
    {
        public DataConfigs()
        {
            ProjectConfigs = new List<ProjectConfig>();
        }
        public List<ProjectConfig> ProjectConfigs { get; set; }
    }
    
    public class ProjectConfig:ConfigBase
    {
        /// <summary>
        /// Every list except CustomResourceItemsConfigs is created here; that list and the single
        /// AccessLevelConfig and ResourceItemsConfig objects stay null until assigned.
        /// </summary>
        public ProjectConfig()
        {
            TaskConfigs = new List<TaskConfig>();
            WBSConfigs = new List<WBSConfig>();
            StandardFields = new List<StandardField>();
            CustomFields = new List<CustomField>();
            CustomFieldAccessConfigs = new List<CustomFieldAccessConfig>();
            StandardFieldAccessConfigs = new List<StandardFieldAccessConfig>();
            CustomFieldValueConfigs = new List<CustomFieldValueConfig>();
            TaskRelationConfigs = new List<TaskRelationConfig>();
            ResourceConfigs = new List<ResourceConfig>();
        }
        public List<TaskConfig> TaskConfigs { get; set; }
        public List<WBSConfig> WBSConfigs { get; set; }
        public List<StandardField> StandardFields { get; set; }
        public List<CustomField> CustomFields { get; set; }
        public List<CustomFieldAccessConfig> CustomFieldAccessConfigs { get; set; }

        public List<StandardFieldAccessConfig> StandardFieldAccessConfigs { get; set; }

        public List<CustomFieldValueConfig> CustomFieldValueConfigs { get; set; }

        public List<TaskRelationConfig> TaskRelationConfigs { get; set; }

        /// <summary>
        /// A single object rather than a list, and not created by the constructor.
        /// </summary>
        public AccessLevelConfig AccessLevelConfig { get; set; }

        public List<ResourceConfig> ResourceConfigs { get; set; }

        public ResourceItemsConfig ResourceItemsConfig { get; set; }

        public List<ResourceItemsConfig> CustomResourceItemsConfigs { get; set; }
    }
    /// <summary>
    /// 主要配置哪个字段作为权限控制，以及用xml管理的USP的USP名字
    /// </summary>
    public class AccessLevelConfig
    {
        public USP USP { get; set; }
    }

    public class TaskConfig : ConfigBase 
    {
    }
    public class WBSConfig : ConfigBase 
    {
    }
    
    //文档属性的权限控制
    public class CustomFieldAccessConfig : ConfigBase 
    {
    }

    //对应标准属性的权限控制
    public class StandardFieldAccessConfig : ConfigBase 
    {
    }
    //自定义文档属性权限控制中，涉及文档属性的字段以及权限控制
    public class CustomFieldValueConfig : ConfigBase 
    {
    }

    public class TaskRelationConfig : ConfigBase
    {
    }

    public class ResourceConfig : ConfigBase
    {
    }

    public class ResourceItemsConfig : ConfigBase
    {
    }

    /// <summary>
    /// USP中定义了USP字段和权限
    /// </summary>
    public class USP
    {
        /// <summary>
        /// Both field lists start empty so callers can add entries directly.
        /// </summary>
        public USP()
        {
            Fields = new List<Field>();
            CustomFields = new List<Field>();
        }
        public List<Field> Fields { get; set; }
        public List<Field> CustomFields { get; set; }
        /// <summary>
        /// Written as an attribute holding the name of the enum member.
        /// </summary>
        [XmlAttribute("AccessLevel")]
        public AccessLevel AccessLevel { get; set; }
        [XmlAttribute("USPName")]
        public string USPName { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("FieldId")]
        public string FieldId { get; set; }
    }

    /// <summary>
    /// Marked for both serializers: the XmlAttribute names apply to the XML configuration and
    /// DataMember to data-contract transfer, so a property renamed for one has to be checked
    /// against the other.
    /// </summary>
    [DataContract]    
    //对应标准属性的配置
    public class StandardField
    {
        [XmlAttribute("PropName")]
        [DataMember]
        public string PropName { get; set; }
        [XmlAttribute("Header")]
        [DataMember]
        public string Header { get; set; }
    }

    [DataContract]
    public class CustomField
    {
        [DataMember]
        [XmlAttribute("FieldId")]
        public string FieldId { get; set; }
        [DataMember]
        [XmlAttribute("FieldName")]
        public string FieldName { get; set; }
        [XmlAttribute("DataType")]
        [DataMember]
        public CustomDataType DataType { get; set; }
        [XmlAttribute("ResourceItems")]
        [DataMember]
        public CustomDataType ResourceItems { get; set; }
    }
}
