/*
 * Carries one indexed item between callers and the Lucene code: LuceneWriter reads its fields to
 * build a stored document, and LuceneSearcher fills a fresh instance for each hit, putting the
 * highlighted name in Title and a highlighted or shortened excerpt in Abstract. The nested
 * StorageFlag enum is not used by the Storage property, which holds a plain string.
 */
using System;

namespace Belbeto.FullTextSearch
{
    /// <summary>
    /// 索引基本文件类
    /// </summary>
    public class IndexFile
    {
        #region 定义文件存储类型

        /// <summary>
        /// 文件存储类型
        /// </summary>
        public enum StorageFlag
        {
            /// <summary>
            /// 附件
            /// </summary>
            BaseFileStorage,
            /// <summary>
            /// 产品
            /// </summary>
            ProductStorage
        }

        #endregion

        #region 变量定义

        private string m_Id;
        private string m_Name;
        private string m_Content;
        private string m_Title;
        private string m_Abstract;
        private string m_Path;
        private string m_Storage;
        private System.DateTime m_Time;

        #endregion

        #region 构造方法

        /// <summary>
        /// Title and Storage are not set here, so they start as null; the writer passes Storage
        /// straight into a stored field.
        /// </summary>
        public IndexFile()
        {
            m_Id = string.Empty;
            m_Name = string.Empty;
            m_Content = string.Empty;
            m_Abstract = string.Empty;
            m_Path = string.Empty;
            // Defaults to the moment of construction; the writer stores it through ToString() and
            // the searcher parses it back with DateTime.TryParse.
            m_Time = DateTime.Now;
        }

        #endregion

        #region 引用属性

        /// <summary>
        /// 编号
        /// </summary>
        public string Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return m_Title; }
            set { m_Title = value; }
        }

        /// <summary>
        /// 摘要
        /// </summary>
        public string Abstract
        {
            get { return m_Abstract; }
            set { m_Abstract = value; }
        }

        /// <summary>
        /// 物理路径
        /// </summary>
        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }

        /// <summary>
        /// 数据存储类型
        /// </summary>
        public string Storage
        {
            get { return m_Storage; }
            set { m_Storage = value; }
        }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime Time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        #endregion
    }
}
