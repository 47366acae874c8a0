#region 导入命名空间
#endregion

namespace Belbeto.SOA
{
    /// <summary>
    /// 实例跟踪类型
    /// </summary>
    public enum ObjectTrackType
    {
        /// <summary>
        /// 回退到个人业务库
        /// </summary>
        RecycleProcess = 0
    }
}
