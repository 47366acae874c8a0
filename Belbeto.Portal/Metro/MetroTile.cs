using System;
using Belbeto.Framework;
using Belbeto.Portal.General;

namespace Belbeto.Portal.Metro
{
    /// <summary>
    /// 磁贴瓦片
    /// </summary>
    [Serializable]
    public class MetroTile : IMetroEntity, IWebPart
    {
        /// <summary>
        /// 瓦片Id
        /// </summary>
        public string TileId { get; set; }
        /// <summary>
        /// 瓦片名,也作为标题
        /// </summary>
        public string TileName { get; set; }
        /// <summary>
        /// 瓦片所在分组Id
        /// </summary>
        public string GroupID { get; set; }
        /// <summary>
        /// 瓦片图标编号
        /// </summary>
        public string TileIcon { get; set; }
        /// <summary>
        /// 图片图标路径
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 瓦片类型 详见<see cref="MetroTileType"/>
        /// </summary>
        public int TileType { get; set; }
        /// <summary>
        /// 瓦片链接地址
        /// </summary>
        public string Url { get; set; }
        /// <summary>
        /// 所占行数
        /// </summary>
        public int RowSpan { get; set; }
        /// <summary>
        /// 所占列数
        /// </summary>
        public int ColSpan { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 目标对象
        /// </summary>
        public string Target { get; set; }
        /// <summary>
        /// 显示标记
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        /// 公开标记0:不公开,1:公开
        /// </summary>
        public int IsPublic { get; set; }
        /// <summary>
        /// 视图Id
        /// </summary>
        public string XViewId { get; set; }
        /// <summary>
        /// 如果有权限 模块管理员Id集合
        /// </summary>
        public string ModuleAdminIds
        {
            get;
            set;
        }
        /// <summary>
        /// 模块管理员name集合
        /// </summary>
        public string ModuleAdminNames
        {
            get;
            set;
        }
        /// <summary>
        /// 项目代号
        /// </summary>
        public string ProjectCode
        {
            get;
            set;
        }
        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public Object Clone()
        {
            // Every property is copied. Strings are immutable, so this copy is independent of the
            // source tile.
            return new MetroTile()
            {
                TileId = this.TileId,
                TileName = this.TileName,
                GroupID = this.GroupID,
                TileIcon = this.TileIcon,
                Icon = this.Icon,
                TileType = this.TileType,
                Url = this.Url,
                RowSpan = this.RowSpan,
                ColSpan = this.ColSpan,
                Sort = this.Sort,
                Flag = this.Flag,
                IsPublic = this.IsPublic,
                Target = this.Target,
                XViewId = this.XViewId,
                ModuleAdminIds = this.ModuleAdminIds,
                ModuleAdminNames = this.ModuleAdminNames,
                ProjectCode = this.ProjectCode
            };
        }

        #region ISort成员

        /// <summary>
        /// Orders tiles by Sort ascending. Ties compare as 0 and keep no fixed order.
        /// </summary>
        public int CompareTo(ISort obj)
        {
            // The argument is typed as ISort, so a tile can also be compared with a group.
            return this.Sort.CompareTo(obj.Sort);
        }

        #endregion
    }
}
