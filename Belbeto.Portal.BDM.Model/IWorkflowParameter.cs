using System.Collections.Generic;
using System.Data;

namespace Belbeto.Portal.BDM.Model
{
    /// <summary>
    /// 工作流参数接口：工作流表单向流程输出业务参数，并读取流程传入的参数
    /// </summary>
    public interface IWorkflowParameter
    {
        /// <summary>
        /// 输出参数（参数名 → 值，如 form_biz_table 为表单主表的业务数据）
        /// </summary>
        Dictionary<string, object> OutputParameter { get; }

        /// <summary>
        /// 输入参数，每个表一组参数，列名为参数名
        /// </summary>
        DataSet InputParameter { get; set; }

        /// <summary>
        /// 取第一个输入参数表中的参数值
        /// </summary>
        string GetInputParamVal(string paramName);

        /// <summary>
        /// 取指定输入参数表中的参数值
        /// </summary>
        string GetInputParamVal(string tableName, string paramName);
    }
}
