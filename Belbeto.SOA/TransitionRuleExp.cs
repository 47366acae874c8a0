/*
 * Decides whether a workflow transition applies. Resolve runs Sql through
 * RuleExpHelper.ParseCommand, then filters the first result table with Expression using
 * DataTable.Select. It returns true when at least one row matches; for example, Expression "CNT >
 * 0" against one row with CNT 3 gives true.
 */
using System;
using System.Linq;
using System.Data;

namespace Belbeto.SOA
{
    public class TransitionRuleExp
    {   
        /// <summary>
        /// Sql语句
        /// </summary>
        public string Sql
        {
            get;
            set;
        }
        /// <summary>
        /// 表达式
        /// </summary>
        public string Expression
        {
            get;
            set;
        }
        /// <summary>
        /// 解析返回布尔值
        /// </summary>
        /// <param name="args">服务触发时的上下文参数</param>
        public bool Resolve(TransitionEventContext args)
        {
            var dbCommand = RuleExpHelper.ParseCommand(Sql, args);
            using (DataTable dtResult = AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0])
            {
                // Expression uses DataTable filter syntax over the query's column names; a null or
                // empty expression selects every row, so any non-empty result gives true.
                DataRow[] rows = dtResult.Select(Expression);
                return rows.Count() > 0;
            }
        }
    }
}
