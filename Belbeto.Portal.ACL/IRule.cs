namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 规则接口
    /// </summary>
    public interface IRule
    {
       
        /// <summary>
        /// 子类实现必须实现个属性 ：Operator
        /// </summary>
        IOperator Operator { get; set; }
        /// <summary>
        /// 子类实现必须实现个属性：Access
        /// </summary>
        AccessLevel Access { get; set; }
        /// <summary>
        /// 子类实现必须实现个属性：ExtendACL
        /// </summary>
        IExtendACL ExtendACL { get; set; }
    }
}
