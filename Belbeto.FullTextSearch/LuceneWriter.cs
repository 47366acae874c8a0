/*
 * Writes IndexFile items into a Lucene index directory and removes them by id, using either the
 * default path from PathSetting or an explicit one. Each call opens its own IndexWriter with a
 * PanGu analyzer and applies all changes. It then merges the index down to one segment and
 * disposes the writer, which commits. LuceneSearcher picks the changes up once its cached reader
 * is no longer current. Adds are upserts: any document with the same upper-cased id is deleted
 * before the new one is added. The static constructor loads the PanGu dictionary before any
 * analyzer runs.
 */
using System;
using System.Collections.Generic;
using Lucene.Net.Store;
using Lucene.Net.Index;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.PanGu;
using Lucene.Net.QueryParsers;
using Lucene.Net.Search;
using Lucene.Net.Documents;

using System.IO;
using PanGu;
using PanGu.HighLight;
using Lucene.Net.Util;

namespace Belbeto.FullTextSearch
{
    /// <summary>
    /// 利用Lucene.Net 进行索引建立的类。
    /// </summary>
    public class LuceneWriter
    {
        #region 构造函数

        static LuceneWriter()
        {
            PanGu.Segment.Init(PathSetting.PanGuXmlPath);
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 创建索引
        /// </summary>
        /// <param name="indexFiles">索引文件列表</param>
        public static void CreateIndex(List<IndexFile> indexFiles)
        {
            CreateIndex(PathSetting.LuceneIndexPath, indexFiles);
        }

        /// <summary>
        /// 删除索引
        /// </summary>
        /// <param name="indexIds">编码列表</param>
        public static void DeleteIndex(List<string> indexIds)
        {
            DeleteIndex(PathSetting.LuceneIndexPath, indexIds);
        }

        /// <summary>
        /// 创建,修改,删除，索引
        /// </summary>
        /// <param name="indexFiles"></param>
        /// <param name="deleteIds"></param>
        public static void SyncIndex(List<IndexFile> indexFiles, List<string> deleteIds)
        {
            // Passes both lists to the path overload, which applies adds before deletes in a
            // single writer session.
            SyncIndex(PathSetting.LuceneIndexPath, indexFiles, deleteIds);
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 创建索引
        /// </summary>
        /// <param name="indexDir">索引目录</param>
        /// <param name="indexFiles">索引文件列表</param>
        public static void CreateIndex(string indexDir, List<IndexFile> indexFiles)
        {
            // Null or empty input returns before the directory is opened, so no writer lock is
            // taken and nothing is committed.
            if (indexFiles == null || indexFiles.Count == 0)
            {
                return;
            }
            Lucene.Net.Store.Directory directory = FSDirectory.Open(new DirectoryInfo(indexDir));
            // Lucene lets only one IndexWriter at a time hold a directory's write lock, so each
            // call disposes its writer before returning.
            IndexWriter indexWriter = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new PanGuAnalyzer()));
            try
            {
                foreach (IndexFile indexFile in indexFiles)
                {
                    Document document = new Document();
                    // id is stored upper-cased and not analyzed, so it stays a single exact term
                    // that the delete terms can match.
                    document.Add(new Field("id", indexFile.Id.ToUpper(), Field.Store.YES, Field.Index.NOT_ANALYZED));
                    document.Add(new Field("name", indexFile.Name, Field.Store.YES, Field.Index.ANALYZED));
                    // name and content are split into words by PanGu, and the searcher's query on
                    // these two fields matches against those words.
                    document.Add(new Field("content", indexFile.Content, Field.Store.YES, Field.Index.ANALYZED));
                    document.Add(new Field("path", indexFile.Path, Field.Store.YES, Field.Index.NOT_ANALYZED));
                    document.Add(new Field("storage", indexFile.Storage, Field.Store.YES, Field.Index.NOT_ANALYZED));
                    // time is stored as culture-formatted text from ToString(), which
                    // LuceneSearcher reads back with DateTime.TryParse.
                    document.Add(new Field("time", indexFile.Time.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED));

                    Term term = new Term("id", indexFile.Id.Trim().ToUpper());
                    // Deleting by id before adding makes the add replace an earlier document with
                    // the same id; indexing id "a1" twice leaves one document with id "A1".
                    indexWriter.DeleteDocuments(term);
                    indexWriter.AddDocument(document);
                }
                
                // ForceMerge merges the segments and Dispose commits. Searchers then see the change
                // once their reader reports it is no longer current.
                indexWriter.ForceMerge(1);
                indexWriter.Dispose();
            }
            catch (Exception ex)
            {
                // On failure the writer is still merged and disposed, which commits the documents
                // handled before the exception; the exception is then rethrown.
                indexWriter.ForceMerge(1);
                indexWriter.Dispose();
                throw ex;
            }
        }

        /// <summary>
        /// 删除索引
        /// </summary>
        /// <param name="indexIds">编码列表</param>
        public static void DeleteIndex(string indexDir, List<string> indexIds)
        {
            if (indexIds == null || indexIds.Count == 0)
            {
                return;
            }
            Lucene.Net.Store.Directory directory = FSDirectory.Open(new DirectoryInfo(indexDir));
            IndexWriter indexWriter = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new PanGuAnalyzer()));
            try
            {
                foreach (String indexId in indexIds)
                {
                    // Each id is trimmed and upper-cased to match the upper-cased id stored by the
                    // add methods.
                    Term term = new Term("id", indexId.Trim().ToUpper());
                    indexWriter.DeleteDocuments(term);
                }
                
                indexWriter.ForceMerge(1);
                indexWriter.Dispose();
            }
            catch (Exception ex)
            {
                indexWriter.ForceMerge(1);
                indexWriter.Dispose();
                throw ex;
            }
        }

        /// <summary>
        /// 创建,修改,删除，索引
        /// </summary>
        /// <param name="indexDir"></param>
        /// <param name="indexFiles"></param>
        /// <param name="deleteIds"></param>
        public static void SyncIndex(string indexDir, List<IndexFile> indexFiles, List<string> deleteIds)
        {
            // Returns early only when both lists are null or empty; a single null list is skipped
            // by the checks below.
            if ((indexFiles == null || indexFiles.Count == 0) && (deleteIds == null || deleteIds.Count == 0))
            {
                return;
            }
            Lucene.Net.Store.Directory directory = FSDirectory.Open(new DirectoryInfo(indexDir));
            IndexWriter indexWriter = new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, new PanGuAnalyzer()));

            try
            {
                if (indexFiles != null)
                {
                    foreach (IndexFile indexFile in indexFiles)
                    {
                        Document document = new Document();
                        document.Add(new Field("id", indexFile.Id.ToUpper(), Field.Store.YES, Field.Index.NOT_ANALYZED));
                        document.Add(new Field("name", indexFile.Name, Field.Store.YES, Field.Index.ANALYZED));
                        document.Add(new Field("content", indexFile.Content, Field.Store.YES, Field.Index.ANALYZED));
                        document.Add(new Field("path", indexFile.Path, Field.Store.YES, Field.Index.NOT_ANALYZED));
                        document.Add(new Field("storage", indexFile.Storage, Field.Store.YES, Field.Index.NOT_ANALYZED));
                        document.Add(new Field("time", indexFile.Time.ToString(), Field.Store.YES, Field.Index.NOT_ANALYZED));

                        Term term = new Term("id", indexFile.Id.Trim().ToUpper());
                        indexWriter.DeleteDocuments(term);
                        indexWriter.AddDocument(document);
                    }
                }

                // Deletes run after the adds, so an id present in both lists ends up removed.
                // Passing item "B7" in indexFiles and "b7" in deleteIds leaves no B7 document.
                if (deleteIds != null)
                {
                    foreach (String indexId in deleteIds)
                    {
                        Term term = new Term("id", indexId.Trim().ToUpper());
                        indexWriter.DeleteDocuments(term);
                    }
                }

                // Merging to one segment also drops the deleted documents from the index files
                // before Dispose commits.
                indexWriter.ForceMerge(1);
                indexWriter.Dispose();
            }
            catch (Exception ex)
            {
                indexWriter.ForceMerge(1);
                indexWriter.Dispose();
                throw ex;
            }
        }
        #endregion
    }
}
