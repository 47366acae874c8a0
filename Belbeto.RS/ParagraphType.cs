/*
 * Textbox paragraph whose TextRuns are serialized as TextRun items inside a TextRuns wrapper
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 文本框的段落
    /// </summary>
    [Serializable]
    public partial class ParagraphType
    {
        [XmlArrayItem("TextRun", IsNullable = false)]
        public TextRunType[] TextRuns;
    }
}
