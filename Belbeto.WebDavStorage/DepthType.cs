namespace Belbeto.WebDavStorage
{
    /// <summary>
    /// WebDAV 请求头 Depth 的取值（0：仅资源本身；1：资源及其子项；infinity：全部）。
    /// 原定义在未编译的 WebDavProcessorBase.cs 中，与 DavMethodBase.RequestDepth 一起使用。
    /// </summary>
    public enum DepthType
    {
        ResourceOnly,
        ResourceChildren,
        Infinity
    }
}
