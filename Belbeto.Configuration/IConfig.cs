using System;

namespace Belbeto.Configuration
{
    /// <summary>
    /// 配置接口。
    /// </summary>
    public interface IConfig
    {
        /// <summary>
        /// 获取配置标识。
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// 获取配置名称。
        /// </summary>
        String Name { get;}

        /// <summary>
        /// 保存配置。
        /// </summary>
        void Save();

        /// <summary>
        /// 删除配置。
        /// </summary>
        void Delete();
        /// <summary>
        /// 重置配置。
        /// </summary>
        void Reset();
    }
}
