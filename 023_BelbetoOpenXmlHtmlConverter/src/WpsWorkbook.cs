using System;
using ET;

namespace Belbeto.OpenXml.HtmlConverter
{
    /// <summary>
    /// 经 WPS 表格自动化生成的工作簿：保存后的 COM 工作簿对象与文件路径。
    /// </summary>
    public class WpsWorkbook : _Workbook
    {
        public WpsWorkbook(object comWorkbook, string fileName)
        {
            this.ComWorkbook = comWorkbook;
            this.FileName = fileName;
        }

        /// <summary>
        /// WPS 的工作簿 COM 对象（已关闭）
        /// </summary>
        public object ComWorkbook { get; private set; }

        /// <summary>
        /// 保存的文件
        /// </summary>
        public string FileName { get; private set; }
    }
}
