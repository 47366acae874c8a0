using System;
using System.ComponentModel;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 操作对象类型
    /// </summary>
    public enum ObjectSecurityType
    {
        /// <summary>
        /// 模块
        /// </summary>
        [Description("模块")]
        Module=0,

        /// <summary>
        /// 页面
        /// </summary>
        [Description("页面")]
        Page=1,

        /// <summary>
        /// 表单
        /// </summary>
        [Description("流程表单")]
        Form=2,

        /// <summary>
        /// 数据行
        /// </summary>
        [Description("数据行")]
        Row=3,

        /// <summary>
        /// 数据列
        /// </summary>
        [Description("数据列")]
        Field=4,

        /// <summary>
        /// 窗口部件
        /// </summary>
        [Description("部件")]
        WebPart = 5,

        /// <summary>
        /// 数据实体
        /// </summary>
        [Description("数据实体")]
        DataEntity = 6,

        /// <summary>
        /// 表单权限（页面按表单控制权限，同 Form）
        /// </summary>
        [Description("表单权限")]
        表单权限 = Form,

        /// <summary>
        /// 对象：页面上的部件/控件（同 WebPart）
        /// </summary>
        [Description("部件")]
        Object = WebPart,

        /// <summary>
        /// 功能：流程表单控件（同 Form）
        /// </summary>
        [Description("流程表单")]
        Function = Form
    }
    /// <summary>
    /// 操作权限
    /// </summary>
    public enum AccessLevel
    {
        /// <summary>
        /// 无权限
        /// </summary>
        [Description("禁止访问")]
        None=0,

        /// <summary>
        /// 浏览
        /// </summary>
        [Description("浏览")]
        Read=1,

        /// <summary>
        /// 新建
        /// </summary>                
        [Description("新建")]
        Create=2,

        /// <summary>
        /// 编辑
        /// </summary>
        [Description("编辑")]
        Update=3,

        /// <summary>
        /// 删除
        /// </summary>
        [Description("删除")]
        Delete=4,

        /// <summary>
        /// 管理
        /// </summary>
        [Description("管理")]
        Control=5,

        /// <summary>
        /// 版本控制
        /// </summary>
        [Description("版本控制")]
        Version=6,

        /// <summary>
        /// 禁止访问（同 None；规则中的 0 级为禁止）
        /// </summary>
        [Description("禁止访问")]
        Denied = None,

        /// <summary>
        /// 禁止访问（同 Denied）
        /// </summary>
        [Description("禁止访问")]
        Deny = None,

        /// <summary>
        /// 只读/浏览（同 Read）
        /// </summary>
        [Description("浏览")]
        ReadOnly = Read,

        /// <summary>
        /// 浏览（同 Read）
        /// </summary>
        [Description("浏览")]
        Browse = Read,

        /// <summary>
        /// 创建者编辑：可新建并编辑自己创建的数据（同 Create）
        /// </summary>
        [Description("新建")]
        CreatorEdit = Create,

        /// <summary>
        /// 修改（同 Update）
        /// </summary>
        [Description("编辑")]
        Modify = Update,

        /// <summary>
        /// 读写（同 Update）
        /// </summary>
        [Description("编辑")]
        ReadWrite = Update,

        /// <summary>
        /// 授权/管理（同 Control）
        /// </summary>
        [Description("管理")]
        Authorize = Control
    }
    /// <summary>
    /// 扩展权限使用的变量
    /// </summary>
    public enum FilterVariable
    {
        /// <summary>
        /// 用户Id
        /// </summary>
        [Description("用户Id")]
        UserId = 0,
        /// <summary>
        /// 角色所属部门
        /// </summary>
        [Description("角色所属部门Id")]
        DeptIdForRole = 1,

        /// <summary>
        /// 用户所属部门
        /// </summary>
        [Description("用户所属部门Id")]
        DeptIdForUser = 2
        
    }
    /// <summary>
    /// 授权类型
    /// </summary>
    public enum AccessGrantType
    {
        /// <summary>
        /// 控制访问性
        /// </summary>
        Enable = 0,
        /// <summary>
        /// 控制可见性
        /// </summary>
        Visible = 1,
        /// <summary>
        /// 只读：权限不足时禁用控件（同 Enable）
        /// </summary>
        ReadOnly = Enable,
    }
    /// <summary>
    /// 操作员类型
    /// </summary>
    public enum OperatorType
    {

        /// <summary>
        /// 用户
        /// </summary>
        [Description("用户")]
        User = 0,

        /// <summary>
        /// 角色
        /// </summary>
        [Description("角色")]
        Role = 1,
        /// <summary>
        /// 组织单元
        /// </summary>
        [Description("组织单元")]
        Unit = 2,        
        /// <summary>
        /// 组织单元+角色
        /// </summary>
        [Description("组织单元+角色")]
        UnitRole = 3
    }       
}
