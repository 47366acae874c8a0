#region 导入命名空间
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 条件表达式类型
    /// </summary>
    public enum ConditionExpType
    {
        /// <summary>
        /// 表间过滤条件
        /// </summary>
        TableFilter = 0,
        /// <summary>
        /// 应用表达式语句
        /// </summary>
        DefaultFilter = 1,

        /// <summary>
        /// 集成平台表达式语句
        /// </summary>
        IntegratedFilter = 2,

        /// <summary>
        /// 参数表达式
        /// </summary>
        ParamFilter = 3,

        /// <summary>
        /// 步骤匹配标记
        /// </summary>
        MatchFlag = 4,

        /// <summary>
        /// 权限类型 设置分组条件 obj1=org, obj2=acltype
        /// </summary>
        AclOperator = 5,

        /// <summary>
        /// 自定义sql
        /// </summary>
        AclSql = 6
    }
}
