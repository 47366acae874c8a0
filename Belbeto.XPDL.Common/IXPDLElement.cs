using System;

namespace Belbeto.XPDL.Common
{
    /// <summary>
    /// XPDL 元素(流程视图、表达式等)的标记接口。
    /// </summary>
    public interface IXPDLElement
    {
    }
}
