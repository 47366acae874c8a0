/*
 * Fetches RSA keys from certificates in the current user's personal store and encrypts or decrypts
 * text with them, splitting data larger than one RSA block. GetRSACertificate finds a certificate
 * by simple name and caches it in RSACertificates. GetPrivateKey and GetPublickKey throw when no
 * certificate is found. RSAEncrypt cuts the UTF-8 bytes into chunks of at most KeySize/8 - 11
 * bytes and concatenates the encrypted blocks, each KeySize/8 bytes long. RSADecrypt splits on
 * that same block length and joins the plaintexts.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace Belbeto.Framework
{
    public class RSACryptoServiceHelper
    {
        public static Hashtable RSACertificates = Hashtable.Synchronized(new Hashtable());

        private static object InstanceObject = new object();

        private static X509Certificate2 GetRSACertificate(string certName)
        {
            // The lock stops two threads that miss the cache at the same time from both scanning
            // the store and adding the same name, which Hashtable.Add would reject.
            lock (InstanceObject)
            {
                if (!RSACertificates.Contains(certName))
                {
                    X509Certificate2 cert = null;

                    if (cert == null)
                    {
                        X509Store store = new X509Store(StoreName.My);
                        store.Open(OpenFlags.ReadOnly);
                        X509Certificate2Enumerator enumer = store.Certificates.GetEnumerator();

                        while (enumer.MoveNext())
                        {
                            X509Certificate2 item = enumer.Current;

                            // The match is on the subject's simple name, exact and case-sensitive,
                            // and the first match wins. A name that is not found is not cached, so
                            // each later call scans the store again.
                            if (item.GetNameInfo(X509NameType.SimpleName, false) == certName)
                            {
                                cert = item;
                                RSACertificates.Add(certName, cert);
                                break;
                            }
                        }
                    }
                }
            }

            if (!RSACertificates.Contains(certName))
                return null;

            return RSACertificates[certName] as X509Certificate2;
        }

        /// <summary>
        /// 从证书中获取私钥
        /// </summary>
        public static RSACryptoServiceProvider GetPrivateKey(string certName)
        {
            X509Certificate2 cert = GetRSACertificate(certName);

            if (cert == null)
            {
                throw new Exception("服务器证书出现错误。");
            }

            // The cast requires the certificate's key to be an RSACryptoServiceProvider. When the
            // certificate has no private key, priKey is null.
            RSACryptoServiceProvider priKey = (RSACryptoServiceProvider)cert.PrivateKey;

            return priKey;
        }

        /// <summary>
        /// 从证书中获取公钥.
        /// </summary>
        public static RSACryptoServiceProvider GetPublickKey(string certName)
        {
            X509Certificate2 cert = GetRSACertificate(certName);

            if (cert == null)
            {
                throw new Exception("服务器证书出现错误。");
            }

            RSACryptoServiceProvider priKey = (RSACryptoServiceProvider)cert.PublicKey.Key;

            return priKey;
        }

        /// <summary>
        /// RSA解密.
        /// </summary>
        /// <param name="rawText">加密文本</param>
        /// <param name="rsa">密钥</param>
        /// <returns>解密后字符串</returns>
        public static string RSADecrypt(string rawText, RSACryptoServiceProvider rsa)
        {
            byte[] buffer = Convert.FromBase64String(rawText);

            // A 2048-bit key gives 256-byte blocks, so 768 bytes of ciphertext are decrypted as
            // three blocks whose plaintexts are joined in order.
            int maxblocksize = rsa.KeySize / 8;

            byte[] plainbytes = new byte[0];

            if (buffer.Length <= maxblocksize)
            {
                plainbytes = rsa.Decrypt(buffer, false);
            }
            else
            {
                int cnt = buffer.Length / maxblocksize;
                byte[] data = new byte[maxblocksize];

                for (int i = 0; i < cnt; i++)
                {
                    Array.Copy(buffer, i * maxblocksize, data, 0, data.Length);

                    byte[] arr = rsa.Decrypt(data, false);
                    byte[] valve = new byte[plainbytes.Length + arr.Length];
                    Array.Copy(plainbytes, valve, plainbytes.Length);
                    Array.Copy(arr, 0, valve, plainbytes.Length, arr.Length);

                    plainbytes = valve;
                }
            }

            return Encoding.UTF8.GetString(plainbytes);
        }

        /// <summary>
        /// RSA加密.
        /// </summary>
        /// <param name="plaintext">原文本</param>
        /// <param name="rsa">密钥</param>
        /// <returns>Base64XML流字符串</returns>
        public static string RSAEncrypt(string plaintext, RSACryptoServiceProvider rsa)
        {
            byte[] bs = Encoding.UTF8.GetBytes(plaintext);

            // Each block loses 11 bytes to PKCS#1 v1.5 padding, the mode chosen by passing false
            // to Encrypt. A 2048-bit key leaves 245 bytes, so 600 bytes go out as chunks of 245,
            // 245 and 110, giving 768 bytes of ciphertext.
            int maxblocksize = rsa.KeySize / 8 - 11;

            if (bs.Length <= maxblocksize)
            {
                return Convert.ToBase64String(rsa.Encrypt(bs, false));
            }
            else
            {
                using (MemoryStream binaryreader = new MemoryStream(bs))
                {
                    using (MemoryStream retval = new MemoryStream())
                    {
                        Byte[] buffer = new byte[maxblocksize];
                        int count = binaryreader.Read(buffer, 0, maxblocksize);

                        while (count > 0)
                        {
                            byte[] data = new byte[count];
                            Array.Copy(buffer, 0, data, 0, count);
                            byte[] endata = rsa.Encrypt(data, false);
                            retval.Write(endata, 0, endata.Length);
                            count = binaryreader.Read(buffer, 0, maxblocksize);
                        }

                        return Convert.ToBase64String(retval.ToArray(), Base64FormattingOptions.None);
                    }
                }
            }
        }

        /// <summary>
        /// 生成RSA密钥
        /// </summary>
        /// <returns>返回XML格式密钥</returns>
        public static string GenerateKey()
        {
            // ToXmlString(true) includes the private parameters, so the returned XML holds the
            // whole key pair.
            RSACryptoServiceProvider r = new RSACryptoServiceProvider(2048);
            return r.ToXmlString(true);
        }
    }
}
