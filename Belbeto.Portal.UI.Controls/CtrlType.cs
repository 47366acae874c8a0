namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// How a DropDownSelector shows itself on the page; the name goes to the client script as its Type.
    /// </summary>
    public enum CtrlType
    {
        /// <summary>
        /// 只读文本框（选择结果存于隐藏域）
        /// </summary>
        HiddenInput = 0,
        /// <summary>
        /// 按钮（标题与图片）
        /// </summary>
        Button = 1,
        /// <summary>
        /// 多行文本框
        /// </summary>
        MultipleText = 2
    }
}
