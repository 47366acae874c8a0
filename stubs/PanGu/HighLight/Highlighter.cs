// Stand-in for PanGu.HighLight.Highlighter (PanGu, not served by any registry): the best fragment of a
// text for some keywords, handed on to Lucene.Net.Highlighter with the words of the keywords as terms.
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Search.Highlight;

namespace PanGu.HighLight
{
    /// <summary>
    /// 关键字高亮
    /// </summary>
    public class Highlighter
    {
        private const string FieldName = "";
        private readonly SimpleHTMLFormatter formatter;
        private readonly Segment segment;

        public Highlighter(SimpleHTMLFormatter formatter, Segment segment)
        {
            this.formatter = formatter;
            this.segment = segment;
            FragmentSize = 50;
        }

        /// <summary>
        /// 摘要的字符数
        /// </summary>
        public int FragmentSize { get; set; }

        /// <summary>
        /// The fragment of FragmentSize characters with the most keyword words, each word wrapped in the
        /// formatter's tags; an empty string when no word of the keywords is in the text.
        /// </summary>
        public string GetBestFragment(string keywords, string content)
        {
            if (string.IsNullOrEmpty(keywords) || string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            BooleanQuery query = new BooleanQuery();
            foreach (string word in segment.DoSegment(keywords))
            {
                query.Add(new TermQuery(new Term(FieldName, word)), Occur.SHOULD);
            }
            Lucene.Net.Search.Highlight.Highlighter highlighter = new Lucene.Net.Search.Highlight.Highlighter(
                new Lucene.Net.Search.Highlight.SimpleHTMLFormatter(formatter.PreTag, formatter.PostTag), new QueryScorer(query, FieldName));
            highlighter.TextFragmenter = new SimpleFragmenter(FragmentSize);
            return highlighter.GetBestFragment(Segment.Analyzer, FieldName, content) ?? string.Empty;
        }
    }
}
