using System;

namespace Belbeto.Portal.Custom
{
    /// <summary>
    /// 功能按钮：功能区（RibbonBar）分组下的一个操作。
    /// </summary>
    [Serializable]
    public class UIAction
    {
    }
}
