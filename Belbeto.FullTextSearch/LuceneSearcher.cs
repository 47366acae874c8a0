/*
 * Runs keyword searches against a Lucene index directory and turns each hit into an IndexFile with
 * a highlighted title and excerpt. SearchIndex gets an IndexSearcher from GetIndexSearcher, which
 * in turn gets a DirectoryReader from GetIndexReader. Both are cached per directory path in static
 * synchronized hashtables shared by all callers. A cached reader is reopened when its index has
 * changed, and the cached searcher is rebuilt over the new reader, so searches see writes
 * committed by LuceneWriter. The static constructor loads the PanGu dictionary once, before any
 * query is analyzed.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Lucene.Net.Store;
using Lucene.Net.Index;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.PanGu;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Documents;
using Lucene.Net.Util;
using PanGu;
using PanGu.HighLight;
using System.IO;

namespace Belbeto.FullTextSearch
{
    /// <summary>
    /// 利用Lucene.Net 进行索引搜索的类。
    /// </summary>
    public class LuceneSearcher
    {
        #region 构造函数

        /// <summary>
        /// Both maps are keyed by index directory path; ReaderHash holds DirectoryReader values and
        /// SearcherHash holds the IndexSearcher built over each of them.
        /// </summary>
        private static Hashtable SearcherHash;
        private static Hashtable ReaderHash;

        static LuceneSearcher()
        {
            SearcherHash = Hashtable.Synchronized(new Hashtable());
            ReaderHash = Hashtable.Synchronized(new Hashtable());
            // PanGu is initialised here because both the PanGuAnalyzer used to parse queries and
            // the highlighter's Segment depend on the loaded dictionary.
            PanGu.Segment.Init(PathSetting.PanGuXmlPath);
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 通过默认的索引路径的内部文件列表
        /// </summary>
        /// <returns>索引列表</returns>
        public static List<IndexFile> SearchIndex(string searchStr, int fragmentSize)
        {
            return SearchIndex(PathSetting.LuceneIndexPath, searchStr, fragmentSize);
        }

        /// <summary>
        /// 通过指定的索引路径的内部文件列表
        /// </summary>
        /// <param name="indexDir">索引物理路径</param>
        /// <returns>索引列表</returns>
        public static List<IndexFile> SearchIndex(string indexDir, string searchStr, int fragmentSize)
        {
            // Blank or whitespace-only input returns null rather than an empty list, so callers
            // must check for null.
            if (string.IsNullOrEmpty(searchStr.Trim()))
            {
                return null;
            }
            IndexSearcher indexSearcher = GetIndexSearcher(indexDir);

            try
            {
                List<IndexFile> result = new List<IndexFile>();

                LuceneVersion version = LuceneVersion.LUCENE_48;

                // Escaping turns query syntax characters such as quotes or colons into literal
                // text. PanGu analyzes the terms, and SHOULD on both fields means a match in
                // either name or content is enough for a hit.
                Query query = MultiFieldQueryParser.Parse(version, QueryParser.Escape(searchStr),
                    new string[] { "name", "content" },
                    new Occur[] { Occur.SHOULD, Occur.SHOULD },
                    new PanGuAnalyzer());

                // int.MaxValue asks for every matching document, ordered by score.
                TopDocs hits = indexSearcher.Search(query, int.MaxValue);

                //高亮显示
                SimpleHTMLFormatter simpleHTMLFormatter = new
                    SimpleHTMLFormatter("<font color=\"red\">", "</font>");
                Highlighter highlighter = new Highlighter(simpleHTMLFormatter, new
                    Segment());
                highlighter.FragmentSize = fragmentSize;

                for (int i = 0; i < hits.ScoreDocs.Length; i++)
                {
                    IndexFile indexFile = new IndexFile();

                    Document doc = indexSearcher.Doc(hits.ScoreDocs[i].Doc);
                    string strName = doc.Get("name");
                    string strContent = doc.Get("content");

                    indexFile.Id = doc.Get("id");
                    indexFile.Content = strContent;
                    indexFile.Path = doc.Get("path");
                    indexFile.Storage = doc.Get("storage");
                    indexFile.Name = strName;

                    DateTime dt = DateTime.Now;
                    // If the stored time does not parse, TryParse sets dt to DateTime.MinValue,
                    // which replaces the DateTime.Now default.
                    DateTime.TryParse(doc.Get("time"), out dt);
                    indexFile.Time = dt;


                    // Matched words come back wrapped in the red font tags; the IsNullOrEmpty
                    // checks below fall back to the plain stored text when no fragment is
                    // produced.
                    string titleFragment = highlighter.GetBestFragment(QueryParser.Escape(searchStr), strName);
                    string contentFragment = highlighter.GetBestFragment(QueryParser.Escape(searchStr), strContent);
                    if (!string.IsNullOrEmpty(titleFragment))
                    {
                        indexFile.Title = titleFragment;
                    }
                    else
                    {
                        indexFile.Title = strName;
                    }
                    if (!string.IsNullOrEmpty(contentFragment))
                    {
                        indexFile.Abstract = contentFragment;
                    }
                    else
                    {
                        // Without a content fragment, content of 200 or more characters is cut to
                        // fragmentSize characters (capped at its length), and shorter content is
                        // kept whole. With fragmentSize 100, 500 characters give the first 100,
                        // while 150 characters stay at 150.
                        indexFile.Abstract = strContent.Substring(0, strContent.Length >= 200 ? Math.Min(fragmentSize, strContent.Length) : strContent.Length);
                    }
                    result.Add(indexFile);
                }
                // IndexSearcher has no Close in Lucene.Net 4.8; the cached reader stays open for the next search.
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region 辅助方法

        private static IndexReader GetIndexReader(string indexDir)
        {
            DirectoryReader indexReader = null;
            // The check and the open or replace happen under one lock, so two threads cannot both
            // open a reader for the same directory.
            lock (ReaderHash.SyncRoot)
            {
                if (!ReaderHash.Contains(indexDir))
                {
                    indexReader = DirectoryReader.Open(
                                     FSDirectory.Open(new DirectoryInfo(indexDir))
                    );
                    ReaderHash.Add(indexDir, indexReader);
                }
                else
                {
                    indexReader = ReaderHash[indexDir] as DirectoryReader;
                    // OpenIfChanged returns a new reader only when the index changed, else null. The
                    // cache entry is replaced so later callers see the new segments.
                    if (!indexReader.IsCurrent())
                    {
                        indexReader = DirectoryReader.OpenIfChanged(indexReader) ?? indexReader;
                        ReaderHash[indexDir] = indexReader;
                    }
                }
            }
            return ReaderHash[indexDir] as IndexReader;
        }

        private static IndexSearcher GetIndexSearcher(string indexDir)
        {
            IndexSearcher indexSearch = null;
            IndexReader indexReader;
            lock (SearcherHash.SyncRoot)
            {
                // GetIndexReader runs while SearcherHash is locked and takes ReaderHash's lock
                // inside it, so the reader is refreshed before the cached searcher is compared
                // with it.
                indexReader = GetIndexReader(indexDir);
                if (!SearcherHash.ContainsKey(indexDir))
                {
                    indexSearch = new IndexSearcher(indexReader);
                    SearcherHash.Add(indexDir, indexSearch);
                }
                else
                {
                    indexSearch = SearcherHash[indexDir] as IndexSearcher;
                    DirectoryReader reader = (DirectoryReader)indexSearch.IndexReader;
                    // After a refresh, the old searcher's reader no longer reports current, so a
                    // new searcher is built over the refreshed reader returned above.
                    if (!reader.IsCurrent())
                    {
                        indexSearch = new IndexSearcher(indexReader);
                        SearcherHash[indexDir] = indexSearch;
                    }
                }
            }

            return SearcherHash[indexDir] as IndexSearcher;
        }

        #endregion
    }
}
