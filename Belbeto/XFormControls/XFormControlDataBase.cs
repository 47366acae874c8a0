/*
 * Provides one lazily created Enterprise Library Database for the connection configured as
 * XFormDB, shared by every form control query.
 */
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.XFormControls
{
    /// <summary>
    /// 表单控件的数据库操作类
    /// </summary>
    public class XFormControlDataBase
    {
        /// <summary>
        /// 数据库连接配置名称
        /// </summary>
        internal static string LogicString
        {
            get { return "XFormDB"; }
        }

        /// <summary>
        /// 实例化连接数据库实例
        /// </summary>
        protected static Database db = null;

        /// <summary>
        /// 显示XFormDB数据库
        /// </summary>
        public static Database XFormDB
        {
            get
            {
                // Created on first access and kept in the static field, so later calls reuse the
                // same instance.
                if (db == null)
                {
                    db = DatabaseFactory.CreateDatabase(LogicString);
                }
                return db;
            }
        }

    }
}
