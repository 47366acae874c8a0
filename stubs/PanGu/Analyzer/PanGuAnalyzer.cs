// Stand-in for Lucene.Net.Analysis.PanGu.PanGuAnalyzer (PanGu's Lucene analyzer, not served by any
// registry): the PanGu words for indexing and query parsing, handed on to SmartCn's analyzer.
using Lucene.Net.Analysis;

namespace Lucene.Net.Analysis.PanGu
{
    /// <summary>
    /// 盘古分词的 Lucene 分析器
    /// </summary>
    public class PanGuAnalyzer : AnalyzerWrapper
    {
        public PanGuAnalyzer()
            : base(Analyzer.PER_FIELD_REUSE_STRATEGY)
        {
        }

        protected override Analyzer GetWrappedAnalyzer(string fieldName)
        {
            return global::PanGu.Segment.Analyzer;
        }
    }
}
