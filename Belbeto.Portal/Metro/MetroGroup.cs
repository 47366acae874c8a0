/*
 * A tile group keeps layout, visibility and module-admin settings plus its list of tiles, and
 * saves its own row in the PortalMetroGroup table. Clone copies every property and clones each
 * tile, so the copy shares no tile objects with the source. Create and Update build SQL with
 * numbered placeholders, let the current SQL dialect format them with fifteen parameter names,
 * bind each property under those names and execute through AppConfig.PortalDataBase. Neither
 * Create nor Update reads or writes Tiles.
 */
using System;
using System.Collections.Generic;

using Belbeto.Framework;
using System.Data.Common;
using System.Data;
using System.Text;
using Belbeto.SqlDialect;

namespace Belbeto.Portal.Metro
{
    /// <summary>
    /// 磁贴瓦片分组
    /// </summary>
    [Serializable]
    public class MetroGroup : IMetroEntity
    {
        /// <summary>
        /// 分组Id
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// 所属Metro
        /// </summary>
        public string MetroId { get; set; }
        /// <summary>
        /// 分组名
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 分组图标
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// 图标对齐方式
        /// </summary>
        public int IconAlign { get; set; }
        /// <summary>
        /// 分组里所有磁贴瓦片
        /// </summary>
        public List<MetroTile> Tiles { get; set; }
        /// <summary>
        /// 排序
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 行数量
        /// </summary>
        public int RowNum { get; set; }
        /// <summary>
        /// 列数量
        /// </summary>
        public int ColNum { get; set; }
        /// <summary>
        /// 组高度
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 组宽度
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 间隔宽度
        /// </summary>
        public int CellPadding { get; set; }
        /// <summary>
        /// 组显示标记
        /// </summary>
        public int Flag { get; set; }
        /// <summary>
        /// 公开标记0:不公开,1:公开
        /// </summary>
        public int IsPublic { get; set; }
        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public Object Clone()
        {
            // Tiles starts as a fresh empty list and is filled below instead of sharing this
            // group's list, so adding or removing tiles on the copy leaves the source unchanged.
            MetroGroup obj = new MetroGroup()
            {
                GroupId = this.GroupId,
                MetroId = this.MetroId,
                GroupName = this.GroupName,
                Icon = this.Icon,
                IconAlign = this.IconAlign,
                Tiles = new List<MetroTile>(),
                Sort = this.Sort,
                RowNum = this.RowNum,
                ColNum = this.ColNum,
                Height = this.Height,
                Width = this.Width,
                CellPadding = this.CellPadding,
                Flag = this.Flag,
                IsPublic = this.IsPublic,
                ModuleAdminIds = this.ModuleAdminIds,
                ModuleAdminNames = this.ModuleAdminNames
            };
            // Requires Tiles to be non-null. A group with three tiles yields a copy with three new
            // MetroTile objects in the same order.
            foreach (MetroTile m in this.Tiles)
            {
                // MetroTile.Clone returns a new MetroTile, so the as cast does not produce null
                // here.
                obj.Tiles.Add(m.Clone() as MetroTile);
            }
            return obj;
        }
        #region ISort成员

        /// <summary>
        /// Orders by Sort ascending and accepts any ISort, so a group can be compared with a tile
        /// too; Sort 2 against Sort 5 gives a negative result, placing this object first.
        /// </summary>
        public int CompareTo(ISort obj)
        {
            return this.Sort.CompareTo(obj.Sort);
        }

        #endregion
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
        /// 保存新建记录
        /// </summary>
        public void Create()
        {
            // Columns and placeholders are positional: the first column GROUPID takes {0}, the
            // last MODULEADMINNAMES takes {14}.
            StringBuilder sbSql = new StringBuilder("INSERT INTO PortalMetroGroup (");
            // ROWNUM is double-quoted because Oracle treats the bare word as its row-number
            // pseudo-column.
            sbSql.Append("GROUPID,METROID,GROUPNAME,ICON,ICONALIGN,\"ROWNUM\",COLNUM,ISPUBLIC,SORT,HEIGHT,WIDTH,CELLPADDING,FLAG,MODULEADMINIDS,MODULEADMINNAMES");
            sbSql.Append(")VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14})");
            // MySql (without ANSI_QUOTES) takes "ROWNUM" as a string: quote the column with backticks.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql) sbSql.Replace("\"ROWNUM\"", "`ROWNUM`");

            // The fifteen names are given in placeholder order, {0} pairing with p_groupid and
            // {14} with p_names; reordering this list without the column list would store values
            // in the wrong columns.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(sbSql.ToString(), "p_groupid", "p_mertoid", "p_groupname", "p_icon", "p_iconalign", "p_rownum", "p_colnum", "p_ispublic", "p_sort", "p_height", "p_width", "p_cellpadding", "p_flag","p_ids","p_names");

            // The names bound below must match those passed to FormatSql exactly, including the
            // spelling p_mertoid.
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // Each property is bound under the name FormatSql received for its placeholder; text
            // properties as String, int properties as Int32.
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_groupid", DbType.String, this.GroupId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_mertoid", DbType.String, this.MetroId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_groupname", DbType.String, this.GroupName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_icon", DbType.String, this.Icon);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_iconalign", DbType.Int32, this.IconAlign);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_rownum", DbType.Int32, this.RowNum);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_colnum", DbType.Int32, this.ColNum);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_ispublic", DbType.Int32, this.IsPublic);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_sort", DbType.Int32, this.Sort);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_height", DbType.Int32, this.Height);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_width", DbType.Int32, this.Width);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_cellpadding", DbType.Int32, this.CellPadding);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_flag", DbType.Int32, this.Flag);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_ids", DbType.String, this.ModuleAdminIds);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_names", DbType.String, this.ModuleAdminNames);

            // Executes the insert; whether an existing GroupId is rejected depends on the table,
            // since nothing here checks for it first.
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }

        /// <summary>
        /// 保存更新记录
        /// </summary>
        public void Update()
        {
            // Update keeps Create's name order but moves {0} into the WHERE clause, so GroupId
            // picks the row and the other fourteen columns, MetroId included, are overwritten with
            // current property values.
            StringBuilder sbSql = new StringBuilder("UPDATE PortalMetroGroup SET ");
            sbSql.Append("METROID={1},GROUPNAME={2},ICON={3},ICONALIGN={4},\"ROWNUM\"={5},COLNUM={6},ISPUBLIC={7},SORT={8},HEIGHT={9},WIDTH={10},CELLPADDING={11},FLAG={12},MODULEADMINIDS={13},MODULEADMINNAMES={14} WHERE GROUPID={0}");
            // Needed here as well because the SET clause names ROWNUM; without it MySQL would read
            // the quoted word as a string literal.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql) sbSql.Replace("\"ROWNUM\"", "`ROWNUM`");

            // Same name list and order as Create, so {0} still resolves to p_groupid even though
            // it appears last in the statement text.
            string sql = SqlDialectFactory.DBDialectInstance.FormatSql(sbSql.ToString(), "p_groupid", "p_mertoid", "p_groupname", "p_icon", "p_iconalign", "p_rownum", "p_colnum", "p_ispublic", "p_sort", "p_height", "p_width", "p_cellpadding", "p_flag", "p_ids", "p_names");

            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_groupid", DbType.String, this.GroupId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_mertoid", DbType.String, this.MetroId);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_groupname", DbType.String, this.GroupName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_icon", DbType.String, this.Icon);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_iconalign", DbType.Int32, this.IconAlign);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_rownum", DbType.Int32, this.RowNum);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_colnum", DbType.Int32, this.ColNum);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_ispublic", DbType.Int32, this.IsPublic);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_sort", DbType.Int32, this.Sort);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_height", DbType.Int32, this.Height);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_width", DbType.Int32, this.Width);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_cellpadding", DbType.Int32, this.CellPadding);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_flag", DbType.Int32, this.Flag);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_ids", DbType.String, this.ModuleAdminIds);
            AppConfig.PortalDataBase.AddInParameter(cmd, "p_names", DbType.String, this.ModuleAdminNames);

            // If no row has this GroupId the UPDATE changes nothing, and the outcome is not
            // examined here.
            AppConfig.PortalDataBase.ExecuteScopeNonQuery(cmd);
        }
    }
}
