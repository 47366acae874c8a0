namespace Belbeto.Framework
{
    /// <summary>
    /// 打开页面的方式。
    /// </summary>
    public enum DialogMode
    {
        /// <summary>
        /// 不打开。
        /// </summary>
        None,

        /// <summary>
        /// 模态对话框。
        /// </summary>
        ModalDialog,

        /// <summary>
        /// 新窗口。
        /// </summary>
        NewWindow,

        /// <summary>
        /// 页面内的浮动层。
        /// </summary>
        DivDialog,

        /// <summary>
        /// 沿用之前的方式。
        /// </summary>
        Piror,
    }
}
