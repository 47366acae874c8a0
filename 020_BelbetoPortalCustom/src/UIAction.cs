using System;
using Belbeto.Framework;

namespace Belbeto.Portal.Custom
{
    /// <summary>
    /// 功能按钮：功能区（RibbonBar）分组下的一个操作，属于一个业务字典（BD_DICTACTION 的 GROUPID、DICTID）。
    /// </summary>
    [Serializable]
    public class UIAction : CustomObject, IUIStruct, ISort, IComparable<ISort>
    {
        /// <summary>
        /// 所属功能区分组ID
        /// </summary>
        public virtual Guid GroupId
        {
            get;
            set;
        }

        /// <summary>
        /// 所属业务字典ID
        /// </summary>
        public virtual Guid DictId
        {
            get;
            set;
        }

        /// <summary>
        /// 作用范围
        /// </summary>
        public virtual ActionScope Scope
        {
            get;
            set;
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string Label
        {
            get;
            set;
        }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon
        {
            get;
            set;
        }

        /// <summary>
        /// 排序
        /// </summary>
        public virtual int Sort
        {
            get;
            set;
        }

        /// <summary>
        /// 按 Sort 排序
        /// </summary>
        public int CompareTo(ISort other)
        {
            return Sort.CompareTo(other.Sort);
        }
    }
}
