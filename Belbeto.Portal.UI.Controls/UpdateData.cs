/*
 * Carries one edited row as its row id plus a map of the changed client data from string keys to
 * string values, which stays null until assigned.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Belbeto.Portal.UI.Controls
{
    public class UpdateData
    {
        /// <summary>
        /// 行编号
        /// </summary>
        public string RowId { get; set; }
        /// <summary>
        /// 修改后的客户端数据源
        /// </summary>
        public Dictionary<string, string> Data {get;set;}
    }
}
