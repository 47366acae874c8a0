/*
 * Textbox model. Value maps a direct Value child, while Paragraphs maps the Paragraphs wrapper
 * whose Paragraph children fill the array.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 文本框：段落中文本串的值（RDL 2008 起）或值（RDL 2005），以及操作（ActionInfo）
    /// </summary>
    [Serializable]
    public partial class TextboxType
    {
        public string Value;

        [XmlArrayItem("Paragraph", IsNullable = false)]
        public ParagraphType[] Paragraphs;

        public ActionInfoType ActionInfo;

        [XmlAttribute(DataType = "normalizedString")]
        public string Name;
    }
}
