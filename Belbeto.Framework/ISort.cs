using System;

namespace Belbeto.Framework
{
    /// <summary>
    /// 可排序对象接口，按排序号比较。
    /// </summary>
    public interface ISort : IComparable<ISort>
    {
        /// <summary>
        /// 获取或设置排序号。
        /// </summary>
        int Sort { get; set; }
    }
}
