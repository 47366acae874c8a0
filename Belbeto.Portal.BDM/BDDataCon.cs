/*
 * Holds one named database connection whose password is kept DES-encrypted apart from the
 * connection string, and builds an Enterprise Library Database for it. CreateDatabase calls
 * GetConnectionString, which decrypts Password with the application's DES key and writes the plain
 * text into the string's {0} slot.
 */
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using Microsoft.Practices.EnterpriseLibrary.Data.Oracle;

using Belbeto.Framework;
using Belbeto.SqlDialect;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 数据连接对象类
    /// </summary>
    public class BDDataCon
    {
        #region 属性
        /// <summary>
        /// 连接名
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 显示名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 数据库类型
        /// </summary>
        public SqlType SqlType { get; set; }

        /// <summary>
        /// 获取连接字符串
        /// </summary>
        /// <returns></returns>
        public string GetConnectionString()
        {
            SymmetricHelper helper = new SymmetricHelper(EncryptAlgorithm.Des);

            string dcPassword = helper.Decrypt(Password, AppConfig.Instance.RandomDesKey);
            // ConnectionString is a format string: with "...;Password={0}" and decrypted text "x1"
            // the result is "...;Password=x1", and any other literal braces in it must be doubled.
            return string.Format(ConnectionString,dcPassword);
        }

        public Database CreateDatabase()
        {
            // Only three types map to a provider: Sql2000 goes to SqlDatabase, Oracle to
            // OracleDatabase and MySql to a GenericDatabase over the MySqlConnector factory.
            if (SqlType == SqlType.Sql2000)
            {
                return new SqlDatabase(GetConnectionString());
            }
            else if (SqlType == SqlType.Oracle)
            {
                return new OracleDatabase(GetConnectionString());
            }
            else if (SqlType == SqlType.MySql)
            {
                return new GenericDatabase(GetConnectionString(), MySqlConnector.MySqlConnectorFactory.Instance);
            }

            // Any other SqlType yields null, so callers must check the result before use.
            return null;
        }
        #endregion
    }
}
