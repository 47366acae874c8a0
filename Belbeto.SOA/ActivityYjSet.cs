#region 导入命名空间
using System.ComponentModel;
#endregion


namespace Belbeto.SOA
{
    /// <summary>
    /// 环节预警设置类型(ActivityExCfg.Flag 按整数存储)
    /// </summary>
    public enum ActivityYjSet
    {
        /// <summary>
        /// 工作时限预警：环节实例的工作时限(WorkTime)与提前预警(PreAlert)
        /// </summary>
        [Description("工作时限预警")]
        工作时限预警 = 1
    }
}
