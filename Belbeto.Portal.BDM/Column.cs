/*
 * Describes one column of a data-dictionary definition: its name, code, SQL type, size,
 * nullability and key flag, plus list behaviour such as filtering, sorting and summing. Columns
 * are compared by Id alone and cloned into new instances that carry the same Id.
 */
using System;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 列对象类
    /// </summary>
    [Serializable]
    public class Column : IEquatable<Column>, ICloneable
    {
        /// <summary>
        /// 初始化Column
        /// </summary>
        public Column()
        {
            // Defaults are a fresh Guid, nullable, visible and enabled, with Type set to the text
            // "NVarChar" taken from the SqlDbType enum name; other flags start false and lengths
            // start at 0.
            this.Id = Guid.NewGuid();
            this.CanNull = true;
            this.Visible = true;
            this.Type = System.Data.SqlDbType.NVarChar.ToString();
            this.Enabled = true;
        }

        #region Properties

        /// <summary>
        /// 对象编码
        /// </summary>
        public string DictCode { get; set; }

        /// <summary>
        /// 列是否启用
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 列名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 列名
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 列类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 长度
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 小数位数
        /// </summary>
        public int DecimalLength { get; set; }

        /// <summary>
        /// 可空
        /// </summary>
        public bool CanNull { get; set; }

        /// <summary>
        /// 该列是否为主键
        /// </summary>
        public bool IsPK { get; set; }

        /// <summary>
        /// 可见性 
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// 是否为临时字段(方便二次开发)
        /// </summary>
        public bool IsTempField { get; set; }

        /// <summary>
        /// 访问级别
        /// </summary>
        public int? AccessLevel { get; set; }

        /// <summary>
        /// 权限级别
        /// </summary>
        public int? PermissionLevel { get; set; }

        /// <summary>
        /// 聚合类型
        /// </summary>
        public AggregateType AggregateType { get; set; }

        /// <summary>
        /// 作为查询条件
        /// </summary>
        public bool AsFilter { get; set; }

        /// <summary>
        /// 作为排序
        /// </summary>
        public bool AsSort { get; set; }

        /// <summary>
        /// 需要合计
        /// </summary>
        public bool AsSum { get; set; }
        #endregion

        #region IEquatable<Column> 成员

        public bool Equals(Column other)
        {
            // Two columns are equal when their Ids match, whatever their other properties; other
            // must not be null. List<Column>.Contains and IndexOf use this, so an edited copy with
            // the same Id counts as present.
            return this.Id.Equals(other.Id);
        }

        #endregion

        #region ICloneable 成员

        public object Clone()
        {
            // The clone keeps the source Id, so it Equals the original, and the fresh Guid set by
            // the constructor is overwritten. Changing the clone's fields leaves the source as it
            // was.
            return new Column()
            { 
                Id = this.Id,
                Enabled = this.Enabled,
                DictCode = this.DictCode,
                Name = this.Name,
                Code = this.Code,
                Type = this.Type,
                Length = this.Length,
                DecimalLength = this.DecimalLength,
                CanNull = this.CanNull,
                IsPK = this.IsPK,
                Visible = this.Visible,
                AggregateType = this.AggregateType,
                AsFilter = this.AsFilter,
                AsSort = this.AsSort,
                AsSum = this.AsSum,
                IsTempField = this.IsTempField
            };
        }

        #endregion
    }
}
