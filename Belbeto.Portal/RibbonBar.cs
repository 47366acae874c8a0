using System.Collections.Generic;
using Belbeto.Portal.Custom;

namespace Belbeto.Portal
{
    /// <summary>
    /// 功能区
    /// </summary>
    public class RibbonBar
    {
        /// <summary>
        /// 分组集合
        /// </summary>
        public List<RibbonGroup> Groups
        {
            // Neither list is created here; both are null until set.
            get;
            set;
        }

        /// <summary>
        /// 功能按钮集合
        /// </summary>
        public List<UIAction> Actions
        {
            get;
            set;
        }
    }
}
