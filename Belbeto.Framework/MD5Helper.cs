/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 upper-case
 * hexadecimal characters.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Belbeto.Framework
{
    public class MD5Helper
    {
        /// <summary>
        /// 对字符串进行MD5算法加密
        /// </summary>
        /// <param name="input">源数据字符串</param>
        /// <returns>加密数据(全部是大写的16进制字符)</returns>
        public static string EnCodeMD5(string input)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(input);

            buffer = md5.ComputeHash(buffer);

            StringBuilder sb = new StringBuilder();

            foreach (byte bt in buffer)
            {
                // Each byte becomes exactly two digits, so 0x0A gives "0A" and the result length
                // stays fixed at 32.
                sb.Append(bt.ToString("x2").ToUpper());
            }

            return sb.ToString();
        }
    }
}
