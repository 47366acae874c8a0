using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Belbeto.Organization.Standard
{
    /// <summary>
    /// 角色范围
    /// </summary>
    public enum RoleScope
    {
        /// <summary>
        /// 通用角色
        /// </summary>
        [Description("部门通用角色")]
        PublicRole = 0,
        /// <summary>
        /// 部门私有角色
        /// </summary>
        [Description("部门私有角色")]
        DepartmentRole = 0x1,
        /// <summary>
        /// 一般项目角色
        /// </summary>
        [Description("项目角色")]
        ProjectRole = 0x2,
        /// <summary>
        /// 专业角色
        /// </summary>
        [Description("专业角色")]
        SpecialtyRole = 0x3,
        /// <summary>
        /// 校审角色
        /// </summary>
        [Description("校审角色")]
        VerifyRole = 0x4,
        /// <summary>
        /// 特殊角色
        /// </summary>
        [Description("特殊角色")]
        SpecialRole = 0x5,
        /// <summary>
        /// 其他角色
        /// </summary>
        [Description("其他角色")]
        OtherRole = 0x6,
        /// <summary>
        /// 所有角色
        /// </summary>
        [Description("所有角色")]
        All = 0x7
    }

    /// <summary>
    /// 单位类型
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// 基准组织：流程的基准单位本身（不是存储的组织类型）
        /// </summary>
        [Description("基准组织")]
        Base = -1,
        /// <summary>
        /// 所有组织单位类型
        /// </summary>
        [Description("所有组织")]
        Unit = 0,
        /// <summary>
        /// 行政组织组织单位类型
        /// </summary>
        [Description("行政组织")]
        OrgUnit = 1,
        /// <summary>
        /// 阶段项目组织单位类型
        /// </summary>
        [Description("阶段项目")]
        ProjectUnit = 2,
        /// <summary>
        /// 党政组织组织单位类型，党政组织如：纪委、正院领导
        /// </summary>
        [Description("党政组织")]
        PartyUnit = 3,
        /// <summary>
        /// 工会组织组织单位类型
        /// </summary>
        [Description("工会组织")]
        LabourUnit = 4,
        /// <summary>
        /// 团委组织组织单位类型
        /// </summary>
        [Description("团委组织")]
        YouthLeagueUnit = 5
    }

    /// <summary>
    /// 接口：组织单位
    /// </summary>
    public interface IUnit
    {
        /// <summary>
        /// 属性:UnitId,获取或设置组织Id
        /// </summary>
        string UnitId
        {
            set;
            get;
        }

        /// <summary>
        /// 属性:UnitName,获取或设置组织名称
        /// </summary>
        string UnitName
        {
            set;
            get;
        }

        /// <summary>
        /// 属性:UnitCode,获取或设置组织代码
        /// </summary>
        string UnitCode
        {
            set;
            get;
        }

        /// <summary>
        /// 属性:UnitType 获取或设置组织类型
        /// </summary>
        UnitType UnitType
        {
            set;
            get;
        }
    }

    /// <summary>
    /// 角色接口
    /// </summary>
    public interface IRole
    {
        /// <summary>
        /// 角色范围
        /// </summary>
        RoleScope RoleScope
        {
            set;
            get;
        }

        /// <summary>
        /// 拥有者
        /// </summary>
        object Owner
        {
            set;
            get;
        }

        /// <summary>
        /// 用户组
        /// </summary>
        Users Members
        {
            get;
        }
    }

    /// <summary>
    /// 接口:IUser
    /// </summary>
    public interface IUser
    {
        /// <summary>
        /// 获取或设置登陆Id
        /// </summary>
        string LoginId
        {
            set;
            get;
        }

        /// <summary>
        /// 属性:UserId
        /// </summary>
        string UserId
        {
            set;
            get;
        }

        /// <summary>
        /// 属性:UserName
        /// </summary>
        string UserName
        {
            set;
            get;
        }

        /// <summary>
        /// 邮件
        /// </summary>
        string Email
        {
            get;
            set;
        }

        /// <summary>
        /// 即时通讯帐号地址.
        /// </summary>
        string InstantMessaging
        {
            get;
            set;
        }

        /// <summary>
        /// 手机
        /// </summary>
        string MobilePhone
        {
            get;
            set;
        }

        /// <summary>
        /// 办公电话
        /// </summary>
        string Phone
        {
            get;
            set;
        }

        /// <summary>
        /// 简称
        /// </summary>
        string AbbrName
        {
            get;
            set;
        }

        /// <summary>
        /// 排序
        /// </summary>
        int Sort
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 角色集合定义
    /// </summary>
    public interface IRoles : IEnumerable
    {
        /// <summary>
        /// 获取角色对象
        /// </summary>
        /// <param name="name">角色名称</param>
        /// <returns>角色对象</returns>
        IRole this[string name] { get; }
    }

    /// <summary>
    /// 组织单位集合定义
    /// </summary>
    public interface IOrganizations : IEnumerable
    {
        /// <summary>
        /// 获取组织单位对象
        /// </summary>
        /// <param name="id">组织单位Id</param>
        /// <returns>组织单位对象</returns>
        IUnit this[System.Guid id] { get; }

        /// <summary>
        /// 根据名称获取组织单位对象
        /// </summary>
        /// <param name="name">组织单位名称</param>
        /// <returns>组织单位对象</returns>
        IUnit GetOrganizationByName(string name);

        /// <summary>
        /// 根据代码获取组织单位列表
        /// </summary>
        /// <param name="code">组织单位代码</param>
        /// <returns>组织单位列表</returns>
        IOrganizations GetOrganizationsByCode(string code);

        /// <summary>
        /// 添加组织单位
        /// </summary>
        /// <param name="value">组织单位</param>
        /// <returns>添加结果</returns>
        int Add(IUnit value);
    }
}
