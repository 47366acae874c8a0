using System;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 作为表头显示的行数，来自报表自定义属性 HeaderRowNum，值为 "Tablix名称,行数"，如 "Tablix1,2"。
    /// </summary>
    public class HeaderRowNum
    {
        /// <summary>
        /// Tablix 名称
        /// </summary>
        public string Table { get; set; }

        /// <summary>
        /// 表头行数
        /// </summary>
        public int Num { get; set; }
    }
}
