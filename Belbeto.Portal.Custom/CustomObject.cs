using System;

namespace Belbeto.Portal.Custom
{
    /// <summary>
    /// 自定义对象基类：门户中由用户配置的对象（功能区分组、功能按钮等），以 Guid 标识。
    /// </summary>
    [Serializable]
    public abstract class CustomObject
    {
        /// <summary>
        /// 对象标识
        /// </summary>
        public virtual Guid Id
        {
            get;
            set;
        }
    }
}
