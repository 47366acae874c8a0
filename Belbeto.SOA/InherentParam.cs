#region 导入命名空间
using System;
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 内置参数
    /// </summary>
    public enum InherentParam
    {
        /// <summary>
        /// 单值Guid
        /// </summary>
        Guid = 0,
        /// <summary>
        /// 单值时间
        /// </summary>
        Date = 1,
        /// <summary>
        /// 单值日期时间
        /// </summary>
        DateTime = 2,
        /// <summary>
        /// 当前业务对象BizId
        /// </summary>
        BizId = 3,
        /// <summary>
        /// 当前用户Id
        /// </summary>
        UserId = 4,
        /// <summary>
        /// 当前用户姓名
        /// </summary>
        UserName = 5,
        /// <summary>
        /// 当前用户帐号
        /// </summary>
        LoginId = 6,
        /// <summary>
        /// 所在组织Id
        /// </summary>
        OrganizationId = 7,
        /// <summary>
        /// 所在组织代码
        /// </summary>
        OrganizationCode = 8,
        /// <summary>
        /// 所在组织名称
        /// </summary>
        OrganizationName = 9,
        /// <summary>
        /// 所在部门Id(如果本人是部门成员，则返回所在部门，否则返回所在上级部门)
        /// </summary>
        DeptIdForUser = 10,
        /// <summary>
        /// 所在部门Id(如果本人是角色成员，则返回所在部门，否则返回所在上级部门)
        /// </summary>
        DetpIdForRole = 11,
        /// <summary>
        /// 处理人 唯一值
        /// </summary>
        User = 12,
        /// <summary>
        /// 处理人为角色时，角色成员列表“neiId”字段的集合，neiId变量为当前用户neiId
        /// </summary>
        Role = 13,
        /// <summary>
        /// 处理人为组织机构时，机构下所有用户的neiId集合，neiId变量为当前用户neiId
        /// </summary>
        Unit = 14,
        /// <summary>
        /// 当前步骤名称
        /// </summary>
        CurActName = 15,
        /// <summary>
        /// 目标步骤名称
        /// </summary>
        TarActName = 16,
        /// <summary>
        /// 复选按钮状态
        /// </summary>
        Checked = 17,

        /// <summary>
        /// 参数值以session形式存储，作为一个查询条件列表传入后台，此接口作为条件列表的标签
        /// </summary>
        ParamSessionName = 18
    }
}
