/*
 * Holds one Metro page definition with its groups, as loaded by MetroHelper.BaseMetroViews. Clone
 * gives a copy whose group list is a new list of cloned groups, and CompareTo orders pages by
 * Sort.
 */
using System;
using System.Collections.Generic;
using Belbeto.Framework;

namespace Belbeto.Portal.Metro
{
    /// <summary>
    /// Metro页定义
    /// </summary>
    [Serializable]
    public class MetroView : IMetroEntity, ICloneable, ISort, IComparable<ISort>
    {
        /// <summary>
        /// Metro的ID
        /// </summary>
        public string MetroId
        {
            get;
            set;
        }

        /// <summary>
        /// Metro名称
        /// </summary>
        public string MetroName
        {
            get;
            set;
        }

        /// <summary>
        /// 内容类型
        /// </summary>
        public int ContentType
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
        /// 地址
        /// </summary>
        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// 排序
        /// </summary>
        public int Sort
        {
            get;
            set;
        }

        /// <summary>
        /// 标识
        /// </summary>
        public int Flag
        {
            get;
            set;
        }

        /// <summary>
        /// 是否公开
        /// </summary>
        public int IsPublic
        {
            get;
            set;
        }

        /// <summary>
        /// 组集合
        /// </summary>
        public List<MetroGroup> Groups
        {
            get;
            set;
        }

        /// <summary>
        /// Scalar and string properties are copied as they are. Groups becomes a new list holding a
        /// Clone of each group, so adding or removing groups on the copy leaves the original's list
        /// unchanged. Groups must not be null here, or the loop throws NullReferenceException.
        /// </summary>
        public object Clone()
        {
            MetroView view = new MetroView
            {
                MetroId = MetroId,
                MetroName = MetroName,
                ContentType = ContentType,
                Icon = Icon,
                Url = Url,
                Sort = Sort,
                Groups = new List<MetroGroup>(),
                Flag = Flag,
                IsPublic = IsPublic,
                ModuleAdminIds = ModuleAdminIds,
                ModuleAdminNames = ModuleAdminNames
            };
            foreach (MetroGroup group in Groups)
            {
                view.Groups.Add((MetroGroup)group.Clone());
            }
            return view;
        }

        /// <summary>
        /// Orders ascending by Sort, so a page with Sort 1 comes before one with Sort 5; passing
        /// null throws NullReferenceException.
        /// </summary>
        public int CompareTo(ISort obj)
        {
            return Sort.CompareTo(obj.Sort);
        }

        /// <summary>
        /// 模块管理员ID
        /// </summary>
        public string ModuleAdminIds
        {
            get;
            set;
        }

        /// <summary>
        /// 模块管理员名称
        /// </summary>
        public string ModuleAdminNames
        {
            get;
            set;
        }
    }
}
