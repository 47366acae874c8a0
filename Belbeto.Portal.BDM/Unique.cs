/*
 * Describes a unique index on a dictionary table as a name plus the Guids of its columns, compared
 * by Id alone.
 */
using System;
using System.Collections.Generic;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 唯一索引对象类
    /// </summary>
    [Serializable]
    public class Unique : IEquatable<Unique>
    {
        /// <summary>
        /// 初始化对象类
        /// </summary>
        public Unique()
        {
            this.Id = Guid.NewGuid();
            // The column list starts empty rather than null.
            this.ColumnIds = new List<Guid>();
        }

        #region Properties

        /// <summary>
        /// 编码
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 唯一索引名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 列集
        /// </summary>
        public List<Guid> ColumnIds { get; set; }

        #endregion

        #region IEquatable<Unique> 成员

        public bool Equals(Unique other)
        {
            // Name and columns are ignored when comparing; other must not be null.
            return this.Id.Equals(other.Id);
        }

        #endregion
    }
}
