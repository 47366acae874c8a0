/*
 * Base configuration for XML serialization: a named entry with a UserFilter flag and a list of USP
 * entries, plus Field, which maps a name to a property.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Belbeto.GanttLib.DataConfig
{    
    public class ConfigBase:IConfigBase
    {
        public ConfigBase()
        {
            // Starts empty so callers can add USP entries without setup.
            USPS = new List<USP>();
        }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        public List<USP> USPS { get; set; }
        [XmlAttribute("UserFilter")]
        public bool UserFilter { get; set; }
    }
    /// <summary>
    /// 对应标准属性的字段
    /// </summary>
    public class Field
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("Property")]
        public string  Property { get; set; }
    }
}
