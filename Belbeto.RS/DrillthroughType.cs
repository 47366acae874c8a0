/*
 * Drillthrough action: Items mixes the target ReportName as a string with a ParametersType, so
 * readers pick entries by type.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 钻取：Items[0] 为目标报表名称（ReportName），参数在 Parameters 中
    /// </summary>
    [Serializable]
    public partial class DrillthroughType
    {
        [XmlElement("ReportName", typeof(string))]
        [XmlElement("Parameters", typeof(ParametersType))]
        public object[] Items;
    }
}
