using System;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 操作者接口
    /// </summary>
    public interface IOperator
    {
        /// <summary>
        /// 操作者编号
        /// </summary>
        Guid OperatorId { get; set; }

        /// <summary>
        /// 操作者姓名
        /// </summary>
        string OperatorName { get; set; }
    }
}
