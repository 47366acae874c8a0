/*
 * Condition operators for comparison, pattern, range, null and set tests; their numbers follow
 * declaration order.
 */
namespace Belbeto.Framework
{
    /// <summary>
    /// 条件运算符。
    /// </summary>
    public enum Operator
    {
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        Like,
        NotLike,
        Between,
        IsNull,
        IsNotNull,
        In,
        NotIn,
    }
}
