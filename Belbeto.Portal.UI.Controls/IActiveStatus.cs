/*
 * Contract for objects that carry a settable active-status range expression.
 */
namespace Belbeto.Portal.UI.Controls
{
    public interface IActiveStatus
    {
        /// <summary>
        /// 必须输入状态范围表达式 格式如：(3)|(4)|（3.1）
        /// </summary>
        string  ActiveStatus { get; set; }
    

    }
}
