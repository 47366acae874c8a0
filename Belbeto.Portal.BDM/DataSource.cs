using System;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 编辑器（表单）的数据来源实体
    /// </summary>
    public class DataSource
    {
        #region 属性成员
        /// <summary>
        /// 业务字典的id
        /// </summary>
        public Guid SourceId { get; set; }
        /// <summary>
        /// 业务字典的表编码
        /// </summary>
        public string TableCode { get; set; }
        /// <summary>
        /// 业务字典的表名
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// 主键编码
        /// </summary>
        public string PKCode { get; set; }
        /// <summary>
        /// 数据来源类型
        /// </summary>
        public string DataSourceType { get; set; }
        #endregion
        #region 构造函数
        /// <summary>
        /// Every field starts unset. SourceId is Guid.Empty until it is assigned.
        /// </summary>
        public DataSource()
        {
        }
        #endregion
    }
}
