using System.ComponentModel;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 逻辑符号
    /// </summary>
    public enum LogicSign
    {

        /// <summary>
        /// 等于
        /// </summary>
        [Description("等于")]
        Equal,
        /// <summary>
        /// 不等于
        /// </summary>
        [Description("不等于")]
        NotEqual, 
        /// <summary>
        /// 大于
        /// </summary>
        [Description("大于")]
        Greater,
        /// <summary>
        /// 大于等于
        /// </summary>
        [Description("大于等于")]
        GreaterEqual,
        /// <summary>
        /// 小于
        /// </summary>
        [Description("小于")]
        Less,
        /// <summary>
        /// 小于等于
        /// </summary>
        [Description("小于等于")]
        LessEqual,                  
        /// <summary>
        /// 包含
        /// </summary>
        [Description("包含")]
        In
    };

}
