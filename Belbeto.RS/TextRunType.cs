/*
 * One run of text: Value carries the text with its optional DataType, and ActionInfo any attached
 * action.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.RS
{
    /// <summary>
    /// 段落中的文本串：值为文本或表达式（以 = 开头）
    /// </summary>
    [Serializable]
    public partial class TextRunType
    {
        public StringWithDataTypeAttribute Value;

        public ActionInfoType ActionInfo;
    }
}
