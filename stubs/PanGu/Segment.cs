// Stand-in for PanGu.Segment (PanGu segmenter, not served by any registry): the dictionary load and the
// segmenter object that 017 hands to the highlighter. The words come from Lucene.Net.Analysis.SmartCn.
using System.Collections.Generic;
using System.IO;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Cn.Smart;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Util;

namespace PanGu
{
    /// <summary>
    /// 盘古分词
    /// </summary>
    public class Segment
    {
        private static readonly object initLock = new object();
        private static Analyzer analyzer;

        /// <summary>
        /// 加载分词字典。SmartCn's dictionaries ship inside its assembly, so the PanGu.xml path (its
        /// settings file) is not read; the analyzer is made here once and loads them on its first use.
        /// </summary>
        public static void Init(string fileName)
        {
            lock (initLock)
            {
                if (analyzer == null)
                {
                    analyzer = new SmartChineseAnalyzer(LuceneVersion.LUCENE_48);
                }
            }
        }

        /// <summary>
        /// The analyzer that 017's index, queries and highlighting share.
        /// </summary>
        internal static Analyzer Analyzer
        {
            get
            {
                Init(null);
                return analyzer;
            }
        }

        /// <summary>
        /// 分词: the words of the text, in order, without punctuation.
        /// </summary>
        internal ICollection<string> DoSegment(string text)
        {
            return Split(Analyzer, text);
        }

        private static List<string> Split(Analyzer analyzer, string text)
        {
            List<string> words = new List<string>();
            using (TokenStream stream = analyzer.GetTokenStream("", new StringReader(text ?? string.Empty)))
            {
                ICharTermAttribute term = stream.AddAttribute<ICharTermAttribute>();
                stream.Reset();
                while (stream.IncrementToken())
                {
                    words.Add(term.ToString());
                }
                stream.End();
            }
            return words;
        }
    }
}
