/*
 * Two small contracts for object selection: one exposes input XML, output XML and an extra
 * parameter value as read-only strings, the other a read-only list of linked values.
 */
using System.Collections.Generic;

namespace Belbeto.Portal.UI
{
    /// <summary>
    /// 提供对象选择器所需接口
    /// </summary>
    public interface IObjectSelector
    {
        string OutputXML
        {
            get;
        }
        string InputXML
        {
            get;
        }
        /// <summary>
        /// 扩展参数值
        /// </summary>
        string ExtendParamValue { get; }
    }

    /// <summary>
    /// 关联子元素，供取值，用于ObjectSelector获取Username等等
    /// </summary>
    public interface ILinkedControl
    {
        List<object> LinkedValue { get; }
    }
}
