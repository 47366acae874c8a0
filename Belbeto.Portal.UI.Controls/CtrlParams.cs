/*
 * Holds a control id and its value and text items, starting each new instance with an empty list
 * rather than null.
 */
using System.Collections.Generic;
namespace Belbeto.Portal.UI.Controls
{
    // <summary>
    /// 数据渲染结果类
    /// </summary>
    public class ParamCtrlSource
    {
        public ParamCtrlSource() { Params = new List<ParamItem>(); }
        public string CtrlId { get; set; }
        public List<ParamItem> Params { get; set; }
    }

    /// <summary>
    /// Being a struct, an item read from Params is a copy, so a change only sticks once it is
    /// written back.
    /// </summary>
    public struct ParamItem
    {
        public string Value { get; set; }
        public string Text { get; set; }
    }
}
