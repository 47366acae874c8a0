namespace Belbeto.Portal.Custom
{
    /// <summary>
    /// 界面结构元素的标记接口：功能区（RibbonBar）中的分组与功能按钮都实现此接口。
    /// </summary>
    public interface IUIStruct
    {
    }
}
