/*
 * Wraps one DES, AES or Triple DES algorithm object, chosen at construction, with Triple DES for
 * any other EncryptAlgorithm value. It encrypts or decrypts UTF-8 text and bytes with that object
 * and exchanges ciphertext as Base64. GetKeyBytes pads or cuts string keys to the algorithm's
 * smallest legal key size for the key and to its block size for the IV. Each call writes the key
 * and IV into the shared algorithm object before creating a transform, so an instance keeps the
 * last key used.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Belbeto.Framework
{
    public class SymmetricHelper
    {
        private SymmetricAlgorithm key = null;

        public SymmetricHelper(EncryptAlgorithm alg)
        {
            if (alg == EncryptAlgorithm.DES)
                key = new DESCryptoServiceProvider();
            else if (alg == EncryptAlgorithm.AES)
                key = new AesCryptoServiceProvider();
            else
                key = new TripleDESCryptoServiceProvider();
        }

        public string Encrypt(string src, string keyStr)
        {
            // DES gets an 8-byte key and an 8-byte IV, AES gets 16 and 16, and Triple DES gets a
            // 16-byte key and an 8-byte IV, all cut from the same key string.
            return Encrypt(src, GetKeyBytes(keyStr, key.LegalKeySizes[0].MinSize / 8), GetKeyBytes(keyStr, key.BlockSize / 8));
        }

        public string Encrypt(string src, byte[] cryptKey, byte[] cryptIV)
        {
            byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(src);

            byte[] buffer = Encrypt(inputByteArray, cryptKey, cryptIV);

            return Convert.ToBase64String(buffer);
        }

        public byte[] Encrypt(byte[] sourceByte, string keyStr)
        {
            return Encrypt(sourceByte, GetKeyBytes(keyStr, key.LegalKeySizes[0].MinSize / 8), GetKeyBytes(keyStr, key.BlockSize / 8));
        }

        public byte[] Encrypt(byte[] sourceByte, byte[] cryptKey, byte[] cryptIV)
        {
            key.IV = cryptIV;
            key.Key = cryptKey;

            ICryptoTransform encryptor = key.CreateEncryptor();

            using (MemoryStream ms = new MemoryStream(sourceByte.Length))
            {
                using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(sourceByte, 0, sourceByte.Length);
                    // FlushFinalBlock pads the last block, so the ciphertext length is the input
                    // rounded up to the next whole block.
                    cs.FlushFinalBlock();
                }

                return ms.ToArray();
            }
        }

        public string Decrypt(string base64Str, string keyStr)
        {
            return Decrypt(base64Str, GetKeyBytes(keyStr, key.LegalKeySizes[0].MinSize / 8), GetKeyBytes(keyStr, key.BlockSize / 8));
        }

        /// <summary>
        /// 根据自定义密钥及初始化向量解密字符串
        /// </summary>
        /// <param name="base64Str">待解密的Base64字符串</param>
        /// <param name="cryptKey">加密密词字节</param>
        /// <param name="cryptIV">加密向量字节</param>
        /// <returns></returns>
        public string Decrypt(string base64Str, byte[] cryptKey, byte[] cryptIV)
        {
            key.IV = cryptIV;
            key.Key = cryptKey;

            byte[] inPut = Convert.FromBase64String(base64Str);

            using (MemoryStream ms = new MemoryStream(inPut))
            {
                using (CryptoStream s = new CryptoStream(ms, key.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    using (StreamReader sr = new StreamReader(s, System.Text.Encoding.UTF8))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same 8-byte padding and truncation as DESCryptoServiceHelper.GetDesKeyBytes;
        /// the instance methods here use GetKeyBytes instead.
        /// </summary>
        public static byte[] GetDesKeyBytes(string keyStr)
        {
            byte[] Key = System.Text.Encoding.UTF8.GetBytes(keyStr);
            byte[] KeyBytes = new byte[8];
            if (Key.Length < 8)
            {
                while (Key.Length < 8)
                {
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

        private static byte[] GetKeyBytes(string keyStr, int size)
        {
            byte[] src = Encoding.UTF8.GetBytes(keyStr);
            // The result starts as size copies of 'a', and the key bytes overwrite its front. So
            // "secret" with size 16 becomes "secret" plus ten 'a' bytes, while a longer key is cut
            // at size.
            byte[] result = Enumerable.Repeat((byte)'a', size).ToArray();
            Array.Copy(src, result, Math.Min(src.Length, size));
            return result;
        }
    }
}
