namespace Belbeto.Configuration
{
    /// <summary>
    /// 文件存储类别。
    /// </summary>
    public enum FileStorageType
    {
        /// <summary>
        /// 表示为流程表单存储类别。
        /// </summary>
        Form,

        /// <summary>
        /// 表示为模块存储类别。
        /// </summary>
        Module,

        /// <summary>
        /// 表示为项目存储类别。
        /// </summary>
        Project,

        /// <summary>
        /// 表示为数据库存储类别。
        /// </summary>
        Database
    }
}
