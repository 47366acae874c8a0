/*
 * Encrypts and decrypts strings and byte arrays with DES, using the provider's default CBC mode
 * and PKCS7 padding, and exchanges ciphertext as Base64 text. Keys and IVs come either from the
 * DesKey and DesIV app settings or from a caller's string. GetDesKeyBytes first forces every
 * string key to exactly 8 bytes. The string overloads funnel into the byte-array Encrypt or the
 * stream-based Decrypt. Encrypt and Decrypt therefore round-trip only when both sides use the same
 * key and IV.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Belbeto.Framework
{
    public class DESCryptoServiceHelper
    {
        /// <summary>
        /// 默认密钥及初始化向量取自配置 appSettings 的 DesKey、DesIV
        /// </summary>
        private static readonly string DesKey = System.Configuration.ConfigurationManager.AppSettings["DesKey"];

        /// <summary>
        /// Both settings are read once, when the class initialises. If a setting is missing, the
        /// field is null and GetDesKeyBytes throws ArgumentNullException on the first use of KEY or
        /// IV.
        /// </summary>
        private static readonly string DesIV = System.Configuration.ConfigurationManager.AppSettings["DesIV"];

        /// <summary>
        /// 加密密钥字节数组
        /// </summary>
        private static byte[] KEY { get { return GetDesKeyBytes(DesKey); } }

        /// <summary>
        /// 加密初始化向量字节数组
        /// </summary>
        private static byte[] IV { get { return GetDesKeyBytes(DesIV); } }

        /// <summary>
        /// 得到密钥字符串的字节数组
        /// 长度必须是8位则进行补码，若大于8则取前８位
        /// </summary>
        public static byte[] GetDesKeyBytes(string keyStr)
        {
            // UTF-8 byte length, not character count, decides the branch. "abc" gives 3 bytes and
            // is padded to "abcaaaaa". A string with multi-byte characters can pass 8 bytes sooner
            // and be cut in the middle of a character.
            byte[] Key = System.Text.Encoding.UTF8.GetBytes(keyStr);
            byte[] KeyBytes = new byte[8];
            if (Key.Length < 8)
            {
                while (Key.Length < 8)
                {
                    // Each appended "a" adds exactly one UTF-8 byte, so the loop stops at exactly
                    // 8 bytes.
                    keyStr += "a";

                    Key = System.Text.Encoding.UTF8.GetBytes(keyStr);
                }

                return Key;
            }
            else if (Key.Length > 8)
            {
                for (int i = 0; i < KeyBytes.Length; i++)
                {
                    KeyBytes[i] = Key[i];
                }

                return KeyBytes;
            }
            else
                return Key;
        }

        /// <summary>
        /// 根据存储的初始默认密钥解密字符串。
        /// </summary>
        /// <param name="base64Str">待解密的Base64字符串</param>
        /// <returns></returns>
        public static string Decrypt(string base64Str)
        {
            return Decrypt(base64Str, KEY, IV);
        }

        /// <summary>
        /// 根据自定义密钥解密字符串。
        /// </summary>
        /// <param name="base64Str">待解密的Base64字符串</param>
        /// <param name="keyStr">自定义密钥</param>
        /// <returns></returns>
        public static string Decrypt(string base64Str, string keyStr)
        {
            // This overload, like the keyStr Encrypt overloads, uses the same 8 bytes as both key
            // and IV, so these overloads pair only with each other.
            return Decrypt(base64Str, GetDesKeyBytes(keyStr), GetDesKeyBytes(keyStr));
        }

        /// <summary>
        /// 根据自定义密钥及初始化向量解密字符串
        /// </summary>
        /// <param name="base64Str">待解密的Base64字符串</param>
        /// <param name="cryptKey">加密密词字节</param>
        /// <param name="cryptIV">加密向量字节</param>
        /// <returns></returns>
        public static string Decrypt(string base64Str, byte[] cryptKey, byte[] cryptIV)
        {
            DESCryptoServiceProvider sp = new DESCryptoServiceProvider();
            sp.IV = cryptIV;
            sp.Key = cryptKey;

            byte[] inPut = Convert.FromBase64String(base64Str);

            using (MemoryStream ms = new MemoryStream(inPut))
            {
                // CryptoStream removes the padding as it is read. The reader then turns the
                // plaintext back into a string with UTF-8, the encoding Encrypt used.
                using (CryptoStream s = new CryptoStream(ms, sp.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    using (StreamReader sr = new StreamReader(s, System.Text.Encoding.UTF8))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// 根据存储的初始默认密钥加密字符串。
        /// </summary>
        /// <remarks>加密对象为UTF-8字节序列，转化为Base64字符串。
        /// <example>
        /// <code>
        ///     string source = DESCryptoServiceHelper.Encrypt("source string");
        ///     string decrypt = DESCryptoServiceHelper.Decrypt(source);
        /// </code>
        /// </example>
        /// </remarks>
        /// <param name="src">待加密字符串</param>
        /// <returns>base64字符串</returns>
        public static string Encrypt(string src)
        {
            return Encrypt(src, KEY, IV);
        }

        /// <summary>
        /// 根据自定义密钥加密字符串。
        /// </summary>
        /// <param name="src">待加密字符串</param>
        /// <param name="keyStr">自定义密钥</param>
        /// <returns>base64字符串</returns>
        public static string Encrypt(string src, string keyStr)
        {
            return Encrypt(src, GetDesKeyBytes(keyStr), GetDesKeyBytes(keyStr));
        }

        /// <summary>
        /// 根据自定义密钥及初始化向量加密字符串。
        /// </summary>
        /// <param name="src">待加密字符串</param>
        /// <param name="cryptKey">DES加密密钥字节(长度必须是8，超出进行补齐)</param>
        /// <param name="cryptIV">加密初始化向量字节(长度必须是8，超出进行补齐)</param>
        /// <returns></returns>
        public static string Encrypt(string src, byte[] cryptKey, byte[] cryptIV)
        {
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(src);

            byte[] buffer = Encrypt(inputByteArray, cryptKey, cryptIV);

            return Convert.ToBase64String(buffer);
        }

        /// <summary>
        /// 根据自定义密钥及初始化向量加密字节数组。
        /// </summary>
        /// <param name="sourceByte">待加密字符串</param>
        /// <param name="keyStr">自定义密钥</param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] sourceByte, string keyStr)
        {
            return Encrypt(sourceByte, GetDesKeyBytes(keyStr), GetDesKeyBytes(keyStr));
        }

        /// <summary>
        /// 根据自定义密钥及初始化向量加密字节数组。
        /// </summary>
        /// <param name="sourceByte">待加密字符串</param>
        /// <param name="cryptKey">DES加密密钥(长度必须是8，超出进行补齐)</param>
        /// <param name="cryptIV">加密向量(长度必须是8，超出进行补齐)</param>
        /// <returns></returns>
        public static byte[] Encrypt(byte[] sourceByte, byte[] cryptKey, byte[] cryptIV)
        {
            DESCryptoServiceProvider sp = new DESCryptoServiceProvider();
            sp.IV = cryptIV;
            sp.Key = cryptKey;

            ICryptoTransform encryptor = sp.CreateEncryptor();

            // The capacity is only an initial size; the stream grows as ciphertext is written.
            using (MemoryStream ms = new MemoryStream(sourceByte.Length))
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(sourceByte, 0, sourceByte.Length);
                    // FlushFinalBlock pads the last block, so the output is the input rounded up
                    // to the next multiple of 8. For example, 5 bytes give 8 and 8 bytes give 16.
                    cs.FlushFinalBlock();
                }

                // Disposing the CryptoStream also closes ms, but MemoryStream.ToArray still
                // returns the written bytes after closing.
                return ms.ToArray();
            }
        }
    }
}
