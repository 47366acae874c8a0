using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Belbeto.Framework
{
    [Table("PortalLog")]
    public class PortalLog
    {
        /// <summary>
        /// LOGGUID
        /// </summary>
        [Key]
        public string LogId { get; set; }
        /// <summary>
        /// LOG类型
        /// </summary>
        public string LogCategory { get; set; }
        /// <summary>
        /// TITLE
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// LOG内容
        /// </summary>
        public string LogMessage { get; set; }
        /// <summary>
        /// LOG计算机IP.
        /// </summary>
        public string MachineName { get; set; }
        /// <summary>
        /// 外键ID
        /// </summary>
        public string BizId { get; set; }
        /// <summary>
        /// LOG创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// LOG创建人ID
        /// </summary>
        public string CreateUserId { get; set; }
        /// <summary>
        /// LOG创建人NAME
        /// </summary>
        public string CreateUserName { get; set; }
        /// <summary>
        /// LOG处理人ID
        /// </summary>
        public string LogDealUserId { get; set; }
        /// <summary>
        ///LOG处理人NAME
        /// </summary>
        public string LogDealUserName { get; set; }
        /// <summary>
        /// LOG处理日期
        /// </summary>
        public DateTime LogDealDate { get; set;}
        /// <summary>
        /// 处理意见
        /// </summary>
        public string DealOpinion { get; set; }
        /// <summary>
        /// 0：未处理，1：已处理
        /// </summary>
        public int Flag { get; set; }
    }
}
