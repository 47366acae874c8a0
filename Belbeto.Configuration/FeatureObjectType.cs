using System.ComponentModel;

namespace Belbeto.Configuration
{
    /// <summary>
    /// 扩展特征的对象类型枚举类。
    /// </summary>
    public enum FeatureObjectType
    {
        /// <summary>
        /// 表示工作流程表单。
        /// </summary>
        [Description("流程表单")]
        Workflow,

        /// <summary>
        /// 表示实体。
        /// </summary>
        [Description("业务实体")]
        BusinessEntity,

        /// <summary>
        /// 表示页面。
        /// </summary>
        [Description("页面")]
        Page,
    }
}
