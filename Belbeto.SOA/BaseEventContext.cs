/*
 * Holds the fields that the process, participant and transition contexts inherit: the business
 * record ID and name, an optional database transaction, a match-flag rule expression and an async
 * flag. MatchFlagEval evaluates a named rule against this context.
 */
using System.Data;

namespace Belbeto.SOA
{
    /// <summary>
    /// 基本事件触发环境参数对象
    /// </summary>
    public class BaseEventContext : EventContext
    {
        /// <summary>
        /// 业务记录ID
        /// </summary>
        public string BusinessId
        {
            get;
            set;
        }
        /// <summary>
        /// 业务记录名称
        /// </summary>
        public string BusinessName
        {
            get;
            set;
        }
        /// <summary>
        /// 数据库事务对象
        /// </summary>
        public IDbTransaction EventTransaction
        {
            get;
            set;
        }
        /// <summary>
        /// 相关事件规则表达式
        /// </summary>
        public MatchFlag MatchFlag
        {
            get;
            set;
        }
        /// <summary>
        /// 是否异步执行
        /// </summary>
        public bool IsAsync
        {
            get;
            set;
        }
        /// <summary>
        /// Passes this whole context to MatchFlag.Eval. MatchFlag is never set in this class, so it
        /// must be assigned before the call or a null reference exception follows.
        /// </summary>
        public bool MatchFlagEval(string ruleName)
        {
            return MatchFlag.Eval(ruleName, this);
        }
    }
}
