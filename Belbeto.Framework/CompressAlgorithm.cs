namespace Belbeto.Framework
{
    /// <summary>
    /// 压缩算法。
    /// </summary>
    public enum CompressAlgorithm
    {
        Deflate,
        GZip,
        /// <summary>
        /// zlib 格式。
        /// </summary>
        SharpZipLib,
    }
}
