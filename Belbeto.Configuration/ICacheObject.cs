using System;

namespace Belbeto.Configuration
{
    /// <summary>
    /// 缓存对象接口。
    /// </summary>
    public interface ICacheObject
    {
        /// <summary>
        /// 获取缓存键。
        /// </summary>
        String CacheKey { get; }
    }
}
