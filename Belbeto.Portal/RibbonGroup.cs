/*
 * Describes one ribbon group as RibbonHelper builds it from a PORTALRIBBONGROUP row; a group with
 * no parent keeps ParentId at Guid.Empty.
 */
using System;
using Belbeto.Framework;
using Belbeto.Portal.Custom;

namespace Belbeto.Portal
{
    /// <summary>
    /// 功能区分组
    /// </summary>
    public class RibbonGroup : CustomObject, IUIStruct, ISort, IComparable<ISort>
    {
        /// <summary>
        /// 父级分组ID
        /// </summary>
        public virtual Guid ParentId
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
        /// Orders groups by ascending Sort; a null other throws NullReferenceException.
        /// </summary>
        public int CompareTo(ISort other)
        {
            return Sort.CompareTo(other.Sort);
        }
    }
}
