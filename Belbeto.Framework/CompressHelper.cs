/*
 * Compresses strings or byte arrays with Deflate, GZip, or a ZLibNet zlib stream for any other
 * CompressAlgorithm value. Results come back as raw bytes, Base64 text or a one-char-per-byte
 * string. String input is encoded as UTF-8 first. DeCompressFromBase64 reverses CompressToBase64
 * when given the same algorithm and decodes the output as text.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Compression;
using ZLibNet;

namespace Belbeto.Framework
{
    public static class CompressHelper
    {
        public static string CompressToBase64(string src, CompressAlgorithm alg)
        {
            byte[] bytes = Compress(src, alg);
            return Convert.ToBase64String(bytes);
        }

        public static string CompressToBase64(byte[] bytes, CompressAlgorithm alg)
        {
            byte[] compressBytes = Compress(bytes, alg);

            return Convert.ToBase64String(compressBytes);
        }

        public static string CompressToString(string src, CompressAlgorithm alg)
        {
            byte[] result = Compress(src, alg);

            StringBuilder sb = new StringBuilder(result.Length);

            // Each byte becomes the char with the same code, 0 to 255, so the string length equals
            // the compressed byte count. The result is neither Base64 nor UTF-8 text.
            foreach (byte bt in result)
            {
                sb.Append((char)bt);
            }

            return sb.ToString();
        }

        public static byte[] Compress(string src, CompressAlgorithm alg)
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(src);

            return Compress(bytes, alg);
        }

        public static byte[] Compress(byte[] bytes, CompressAlgorithm alg)
        {
            MemoryStream memoryStream = null;

            using (memoryStream = new MemoryStream())
            {
                Stream compressStream = null;
                if (alg == CompressAlgorithm.Deflate)
                {
                    compressStream = new DeflateStream(memoryStream, System.IO.Compression.CompressionMode.Compress);
                }
                else if (alg == CompressAlgorithm.GZip)
                {
                    compressStream = new GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress);
                }
                else
                {
                    compressStream = new ZLibStream(memoryStream, ZLibNet.CompressionMode.Compress);
                }

                // Disposing the compression stream before the outer using ends writes its final
                // block into memoryStream. Reading the array before that would miss the tail of
                // the compressed data.
                using (compressStream)
                {
                    compressStream.Write(bytes, 0, bytes.Length);
                }
            }

            // memoryStream is declared outside the using so its bytes can still be read here.
            // MemoryStream.ToArray keeps working after the stream is disposed.
            return memoryStream.ToArray();
        }

        public static string DeCompressFromBase64(string src, CompressAlgorithm alg)
        {
            byte[] bytes = Convert.FromBase64String(src);

            MemoryStream memoryStream = null;
            StreamReader sr = null;

            using (memoryStream = new MemoryStream(bytes))
            {
                Stream deCompressStream = null;
                if (alg == CompressAlgorithm.Deflate)
                {
                    deCompressStream = new DeflateStream(memoryStream, System.IO.Compression.CompressionMode.Decompress);
                }
                else if (alg == CompressAlgorithm.GZip)
                {
                    deCompressStream = new GZipStream(memoryStream, System.IO.Compression.CompressionMode.Decompress);
                }
                else
                {
                    deCompressStream = new ZLibStream(memoryStream, ZLibNet.CompressionMode.Decompress);
                }

                using (deCompressStream)
                {
                    // The StreamReader uses its default encoding, UTF-8 with byte-order-mark
                    // detection. That matches the UTF-8 bytes Compress(string, ...) produces.
                    sr = new StreamReader(deCompressStream);
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
