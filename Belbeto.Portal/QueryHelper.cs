/*
 * Packs an access level and a participant id into one encrypted query value and unpacks it again.
 * Unpacking returns None whenever the value was issued to someone else.
 */
using System;
using Belbeto.Framework;
using Belbeto.Portal.ACL;

namespace Belbeto.Portal
{
    /// <summary>
    /// 页面地址参数的加密与解密。工作流表单的 actiontype 参数在 AppConfig.WfFormEncryptOn 打开时
    /// 以 DES（密钥 AppConfig.RandomDesKey）加密，明文为“操作类型数值|参与者ID”，
    /// 只对该参与者有效。
    /// </summary>
    public static class QueryHelper
    {
        private const char SEPARATOR = '|';

        /// <summary>
        /// 加密操作类型参数
        /// </summary>
        /// <param name="actionType">操作类型</param>
        /// <param name="participantId">可使用此参数的参与者ID</param>
        /// <returns>Base64 密文（放入地址时须 UrlEncode）</returns>
        public static string EncryptActionTypeParam(AccessLevel actionType, string participantId)
        {
            // For example, a level with value 2 and participant abc gives the plain text 2|ABC
            // before encryption.
            string plain = ((int)actionType).ToString() + SEPARATOR + Convert.ToString(participantId).ToUpper();
            return new SymmetricHelper(EncryptAlgorithm.DES).Encrypt(plain, AppConfig.Instance.RandomDesKey);
        }

        /// <summary>
        /// 解密操作类型参数
        /// </summary>
        /// <param name="cipher">地址上的 actiontype 密文</param>
        /// <param name="participantId">当前参与者ID</param>
        /// <returns>参数中的操作类型；参数不是发给此参与者的则为 AccessLevel.None</returns>
        public static AccessLevel DecryptActionTypeParam(string cipher, string participantId)
        {
            if (String.IsNullOrEmpty(cipher)) return AccessLevel.None;

            string plain = new SymmetricHelper(EncryptAlgorithm.DES).Decrypt(cipher, AppConfig.Instance.RandomDesKey);
            string[] parts = plain.Split(SEPARATOR);
            // The id is upper-cased on encryption, so the check ignores case: 2|ABC matches
            // participant abc and returns level 2, while participant xyz, or a text without
            // exactly one separator, gives None.
            if (parts.Length != 2 || String.Compare(parts[1], Convert.ToString(participantId), true) != 0)
            {
                return AccessLevel.None;
            }
            return (AccessLevel)Int32.Parse(parts[0]);
        }
    }
}
