/*
 * Adapts XmlCvtExp to IConverter by passing the document to its Resolve method.
 */
using System;

namespace Belbeto.Framework
{
    /// <summary>
    /// Xml转换器表达式的转换器。
    /// </summary>
    public class XmlCvtExpConverter : IConverter<XmlCvtExp, System.Xml.XmlDocument, string>
    {
        public string Convert(XmlCvtExp exp, System.Xml.XmlDocument xml)
        {
            return exp.Resolve(xml);
        }
    }
}
