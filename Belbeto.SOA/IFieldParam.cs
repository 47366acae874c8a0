#region 导入命名空间
using System.Collections.Generic;
using Belbeto.Framework;
#endregion

namespace Belbeto.SOA
{
    /// <summary>
    /// 表单参数输入接口
    /// </summary>
    public interface IFieldParam
    {
        /// <summary>
        /// 参数输入方法
        /// </summary>
        List<KeyValue> GetKeyValues(string flag);
    }
}
