// Stand-in for PanGu.HighLight.SimpleHTMLFormatter (PanGu, not served by any registry): the tags put
// around each highlighted word.
namespace PanGu.HighLight
{
    /// <summary>
    /// 高亮的HTML标记
    /// </summary>
    public class SimpleHTMLFormatter
    {
        public SimpleHTMLFormatter(string preTag, string postTag)
        {
            PreTag = preTag;
            PostTag = postTag;
        }

        internal string PreTag { get; private set; }

        internal string PostTag { get; private set; }
    }
}
