/*
 * Describes a foreign key between two dictionary tables, given as table Guids plus matching lists
 * of column Guids on the primary-key and foreign-key sides. Equality is by Id only.
 */
using System;
using System.Collections.Generic;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 外键关系对象类
    /// </summary>
    [Serializable]
    public class FKRelation : IEquatable<FKRelation>
    {
        /// <summary>
        /// 初始化FKRelation新实例
        /// </summary>
        public FKRelation()
        {
            // Both column lists start empty, and a new relation gets its own Guid.
            this.Id = Guid.NewGuid();
            this.PKColumnIds = new List<Guid>();
            this.FKColumnIds = new List<Guid>();
        }

        #region Properties

        /// <summary>
        /// 编码
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 外键名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 主键表编码
        /// </summary>
        public Guid PKTableId { get; set; }

        /// <summary>
        /// 主键列编码集
        /// </summary>
        public List<Guid> PKColumnIds { get; set; }

        /// <summary>
        /// 外键表编码
        /// </summary>
        public Guid FKTableId { get; set; }

        /// <summary>
        /// 外键列集
        /// </summary>
        public List<Guid> FKColumnIds { get; set; }

        #endregion

        #region IEquatable<FKRelation> 成员

        public bool Equals(FKRelation other)
        {
            // Name, tables and columns are ignored here; other must not be null.
            return this.Id.Equals(other.Id);
        }

        #endregion
    }
}
