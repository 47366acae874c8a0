/*
 * Fixed list of valid values; GetParameterValues replaces a null array with an empty one.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 参数可用值列表
    /// </summary>
    [Serializable]
    public partial class ParameterValuesType
    {
        [XmlElement("ParameterValue")]
        public ParameterValueType[] ParameterValue;
    }
}
