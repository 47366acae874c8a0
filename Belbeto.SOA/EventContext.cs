/*
 * Base event data built on EventArgs, carrying a free-form parameter dictionary and the current
 * user. Params is not initialized, so readers such as RuleExpHelper.ParseCommand check it for null
 * before use.
 */
using System;
using System.Collections.Generic;
using Belbeto.Organization.Standard;

namespace Belbeto.SOA
{   
    /// <summary>
    /// 事件触发时用到的上下文对象
    /// </summary>
    public class EventContext : EventArgs
    {
        /// <summary>
        /// 参数集合
        /// </summary>
        public Dictionary<string, object> Params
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
