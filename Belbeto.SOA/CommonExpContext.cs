/*
 * Supplies the data that a CommonExp is resolved against: a data table, a business record ID and
 * the current user.
 */
using System.Data;
using Belbeto.Organization.Standard;

namespace Belbeto.SOA
{
    public class CommonExpContext
    {
        public CommonExpContext()
        {
            // User starts as an empty User object rather than null, so code reading context.User
            // gets an object even when no caller set one.
            User = new Organization.Standard.User();
        }

        /// <summary>
        /// 数据表
        /// </summary>
        public DataTable Table
        {
            get;
            set;
        }
        /// <summary>
        /// 业务记录ID
        /// </summary>
        public string BizId
        {
            get;
            set;
        }
        /// <summary>
        /// 当前操作用户对象
        /// </summary>
        public User User
        {
            get;
            set;
        }
    }
}
