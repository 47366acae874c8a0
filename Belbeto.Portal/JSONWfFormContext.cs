namespace Belbeto.Portal
{
    /// <summary>
    /// 工作流表单页面的表单上下文（序列化为 JSON 保存在 FormContext），属性名即脚本中的字段名
    /// </summary>
    public class JSONWfFormContext
    {
        /// <summary>
        /// 当前活动ID
        /// </summary>
        public string actId { get; set; }

        /// <summary>
        /// 当前活动名称
        /// </summary>
        public string actName { get; set; }

        /// <summary>
        /// 当前活动实例ID
        /// </summary>
        public string actInstId { get; set; }

        /// <summary>
        /// 上一活动的参与者ID
        /// </summary>
        public string parentPartId { get; set; }

        /// <summary>
        /// 上一活动的参与者姓名
        /// </summary>
        public string parentPartName { get; set; }

        /// <summary>
        /// 上一活动名称
        /// </summary>
        public string parentActName { get; set; }

        /// <summary>
        /// 表单ID
        /// </summary>
        public string formId { get; set; }

        /// <summary>
        /// 表单对象ID
        /// </summary>
        public string formObjId { get; set; }

        /// <summary>
        /// 表单标题
        /// </summary>
        public string formTitle { get; set; }

        /// <summary>
        /// 表单地址
        /// </summary>
        public string formUri { get; set; }

        /// <summary>
        /// 流程包名称
        /// </summary>
        public string packName { get; set; }

        /// <summary>
        /// 流程实例ID
        /// </summary>
        public string prcInstId { get; set; }

        /// <summary>
        /// XPDL 流程ID
        /// </summary>
        public string xpdlId { get; set; }
    }
}
