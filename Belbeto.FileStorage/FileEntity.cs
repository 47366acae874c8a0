using System;
using System.Collections.Generic;
using System.IO;

namespace Belbeto.FileStorage
{
    /// <summary>
    /// 表示磁盘中的一个文件实体
    /// </summary>
    public class FileEntity
    {
        /// <summary>
        /// 构建一个新的版本实体
        /// 本方法用于在本地创建一个文件
        /// </summary>
        public FileEntity()
        {
            FileId = Guid.NewGuid();
            FolderId = "Form\\"+DateTime.Now.ToString("yyyyMM");
            SourceFlag = "Form";
        }

        /// <summary>
        /// A null Flag means the row is stored as 1; version lookups treat Flag 0 as a copy in
        /// editing.
        /// </summary>
        public short? Flag { get; set; }

        #region File Profile

        /// <summary>
        /// 获取/设置 文件的Guid标识
        /// </summary>
        public System.Guid FileId { get; set; }

        /// <summary>
        /// 获取/设置 文件名，如：新建乱数表.doc
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 代码
        /// </summary>
        public string FileCode { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// 密级
        /// </summary>
        public Nullable<int> SecretLevel { get; set;}

        /// <summary>
        /// 获取/设置 文件的内容（输入流）
        /// </summary>
        public Stream FileStream { get; set; }

        /// <summary>
        /// 获取/设置 文件的路径
        /// </summary>
        public string FilePath { get; set; }
       
        #endregion

        #region Version Information

        /// <summary>Gets/sets a its versionid.</summary>
        public string VersionLabel { get; set; }

        /// <summary>
        /// 获取/设置 文件的来源Id
        /// </summary>
        public object SourceId { get; set; }
        /// <summary>
        /// 获取/设置 文件的来源的类型
        /// </summary>
        public string SourceFlag { get; set; }
        /// <summary>
        /// 获取/设置 文件所在的文件夹Id
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// 获取/设置 文件签出的用户Id
        /// </summary>
        public object CheckoutUserId { get; set; }

        /// <summary>
        /// Gets/sets a its current versionid.
        /// </summary>
        public string CurrentId { get; set; }

        /// <summary>
        /// 文件的大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// Not filled by GetProfile.
        /// </summary>
        public string CheckoutUserName { get; set; }

        /// <summary>
        /// 签出时间
        /// </summary>
        public DateTime CheckoutDate { get; set; }
        #endregion

        /// <summary>
        /// 获取/设置 文件的创建者
        /// </summary>
        public object CreateUserId { get; set; }
        /// <summary>
        /// 获取/设置 文件的创建者名称
        /// </summary>
        public string CreateUserName { get; set; }
        /// <summary>
        /// 文件创建时间
        /// </summary>
        public DateTime? CreateDate;
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public Nullable<DateTime> LastModifyDate;

        /// <summary>
        /// Filled by GetProfile with one entry per external store that holds a copy; stores without
        /// an id are absent rather than mapped to empty.
        /// </summary>
        public Dictionary<StorageType, string> StoreMapping{ get; set; }


    }
}
