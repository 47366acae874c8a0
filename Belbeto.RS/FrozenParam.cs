using System;

namespace Belbeto.RS
{
    /// <summary>
    /// Tablix 的冻结表头参数，来自报表自定义属性 FrozenParam，
    /// 值为 "Tablix名称,冻结列数,冻结行数[,宽度[,高度]]"，如 "Tablix1,1,2,100%,400px"。
    /// </summary>
    public class FrozenParam
    {
        /// <summary>
        /// Tablix 名称
        /// </summary>
        public string Table { get; set; }

        /// <summary>
        /// 冻结的列数
        /// </summary>
        public int Col { get; set; }

        /// <summary>
        /// 冻结的行数
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// 显示区域宽度（CSS 长度，空为自动）
        /// </summary>
        public string Width { get; set; }

        /// <summary>
        /// 显示区域高度（CSS 长度，空为默认）
        /// </summary>
        public string Height { get; set; }
    }
}
