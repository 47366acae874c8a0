// Stand-in for ZLibNet (not served by any registry): the zlib (RFC 1950) stream that CompressHelper uses,
// handing the work on to DotNetZip's Ionic.Zlib.ZlibStream.
using System.IO;

namespace ZLibNet
{
    public enum CompressionMode
    {
        Compress,
        Decompress
    }

    public class ZLibStream : Ionic.Zlib.ZlibStream
    {
        public ZLibStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Compress ? Ionic.Zlib.CompressionMode.Compress : Ionic.Zlib.CompressionMode.Decompress)
        {
        }
    }
}
