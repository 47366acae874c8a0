/*
 * Collection of drillthrough Parameter elements; GetParameters replaces a null array with an empty
 * one.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 钻取参数集合
    /// </summary>
    [Serializable]
    public partial class ParametersType
    {
        [XmlElement("Parameter")]
        public ParameterType[] Parameter;
    }
}
