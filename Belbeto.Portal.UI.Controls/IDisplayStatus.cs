/*
 * Contract for objects that carry a settable display-only status range expression.
 */
namespace Belbeto.Portal.UI.Controls
{
    public interface IDisplayStatus
    {
        /// <summary>
        /// 只显示状态范围表达式
        /// </summary>
        string DisplayStatus { get; set; }
    }
}
