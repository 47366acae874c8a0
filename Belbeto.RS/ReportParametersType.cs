/*
 * Wraps the ReportParameters element; each ReportParameter child becomes one array entry, in
 * document order.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表参数集合
    /// </summary>
    [Serializable]
    public partial class ReportParametersType
    {
        [XmlElement("ReportParameter")]
        public ReportParameterType[] ReportParameter;
    }
}
