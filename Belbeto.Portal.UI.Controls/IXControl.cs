/*
 * Common contract of the form controls in this namespace: two status range expressions, the
 * control's ID and its placement inside a parent, the node name for custom data, default value and
 * action, and the database column and table the control maps to.
 */
namespace Belbeto.Portal.UI.Controls
{
    public interface IXControl
    {
        #region 基本状态属性
        /// <summary>
        /// 必须输入状态范围表达式 格式如：(3)|(4)|（3.1）
        /// </summary>
        string XActiveStatus { get; set;}
        /// <summary>
        /// 只显示状态范围表达式
        /// </summary>
        string XDisplayStatus { get; set; }

        string ID { get; set; }
        string ParentId { get; set; }
        /// <summary>
        /// Row and cell positions, written as text by the implementers' WriteXml and parsed back
        /// with Convert.ToInt32.
        /// </summary>
        int Trpos { get; set; }
        int Tdpos { get; set; }
        /// <summary>
        /// 存储在表单配置Xml 自定义数据中的节点名称
        /// </summary>
        string CtrlName { get; set; }

        string  DefaultValue { get; set; }
        string DefaultAct { get; set; }
        bool IsDataCustom { get; set; }
        
        #endregion
        #region 数据库存储属性

        /// <summary>
        /// 对应数据库表是的字段名
        /// </summary>
        string XField { get; set; }
        /// <summary>
        /// 数据库表名称
        /// </summary>
        string XTableName { get; set; }
        bool XReq { get; set; }
        
        
        #endregion
    }
}
