/*
 * Plain holder for the Guid id and the name of an operator, implementing IOperator through simple
 * backing fields with no validation or side effects.
 */
using System;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 安全操作员
    /// </summary>
    public class SecurityOperator:IOperator
    {

        private Guid operatorId;
        /// <summary>
        /// 操作员编号
        /// </summary>
        public Guid OperatorId
        {
            get{return operatorId;}
            set{operatorId = value;}
        }

        private string operatorName;
        /// <summary>
        /// 操作员姓名
        /// </summary>
        public string OperatorName
        {
            get { return operatorName; }
            set { operatorName = value; }
        }
        
    }
}
