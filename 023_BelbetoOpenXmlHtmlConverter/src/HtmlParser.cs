using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace Belbeto.OpenXml.HtmlConverter
{
    /// <summary>
    /// 宽松的 HTML 解析：把控件输出的 HTML 片段解析为 HtmlNode 树。空元素（br、img、input 等）不需结束标签；
    /// td、th、tr、p、li、option 在同级元素开始时自动结束；未匹配的结束标签忽略；注释、脚本与样式内容丢弃。
    /// </summary>
    public static class HtmlParser
    {
        private static readonly HashSet<string> voidElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "area", "base", "br", "col", "embed", "hr", "img", "image", "input", "link", "meta", "param", "source", "track", "wbr"
        };

        private static readonly Regex tagRegex = new Regex(
            @"<!--.*?-->|<!\[CDATA\[.*?\]\]>|<![^>]*>|<\?[^>]*>|<(/?)([a-zA-Z][a-zA-Z0-9:_-]*)((?:\s+[^\s""'>/=]+(?:\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>]+))?)*)\s*(/?)>",
            RegexOptions.Singleline | RegexOptions.Compiled);

        private static readonly Regex attributeRegex = new Regex(
            @"([^\s""'>/=]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+)))?",
            RegexOptions.Singleline | RegexOptions.Compiled);

        /// <summary>
        /// 解析 HTML，返回根节点（Name 为 "#document"）
        /// </summary>
        public static HtmlNode Parse(string html)
        {
            HtmlNode root = new HtmlNode("#document");
            if (string.IsNullOrEmpty(html)) return root;

            HtmlNode current = root;
            int position = 0;
            Match match = tagRegex.Match(html);
            while (match.Success)
            {
                if (match.Index > position)
                    AddText(current, html.Substring(position, match.Index - position));
                position = match.Index + match.Length;

                if (!match.Groups[2].Success)
                {
                    // 注释、DOCTYPE、处理指令
                    match = tagRegex.Match(html, position);
                    continue;
                }

                string name = match.Groups[2].Value.ToLowerInvariant();
                if (match.Groups[1].Value == "/")
                {
                    // 结束标签：关闭最近的同名元素，没有则忽略
                    for (HtmlNode node = current; node != root; node = node.Parent)
                    {
                        if (node.Name == name)
                        {
                            current = node.Parent;
                            break;
                        }
                    }
                }
                else
                {
                    current = CloseImplied(current, root, name);
                    HtmlNode element = new HtmlNode(name) { Parent = current };
                    foreach (Match attribute in attributeRegex.Matches(match.Groups[3].Value))
                    {
                        string value = attribute.Groups[2].Success ? attribute.Groups[2].Value
                            : attribute.Groups[3].Success ? attribute.Groups[3].Value
                            : attribute.Groups[4].Success ? attribute.Groups[4].Value : string.Empty;
                        element.Attributes[attribute.Groups[1].Value] = WebUtility.HtmlDecode(value);
                    }
                    current.Children.Add(element);

                    if (name == "script" || name == "style")
                    {
                        // 内容丢弃，直到对应的结束标签
                        int end = html.IndexOf("</" + name, position, StringComparison.OrdinalIgnoreCase);
                        if (end < 0) break;
                        int close = html.IndexOf('>', end);
                        position = close < 0 ? html.Length : close + 1;
                    }
                    else if (!voidElements.Contains(name) && match.Groups[4].Value != "/")
                    {
                        current = element;
                    }
                }
                match = tagRegex.Match(html, position);
            }
            if (position < html.Length)
                AddText(current, html.Substring(position));
            return root;
        }

        private static void AddText(HtmlNode parent, string text)
        {
            if (text.Length == 0) return;
            parent.Children.Add(new HtmlNode(null) { Text = WebUtility.HtmlDecode(FixEntities(text)), Parent = parent });
        }

        /// <summary>
        /// 控件输出中常见的缺分号实体（如 &amp;nbsp&amp;nbsp）补上分号，以便解码
        /// </summary>
        private static string FixEntities(string text)
        {
            return Regex.Replace(text, @"&(nbsp|amp|lt|gt|quot)(?!;)", "&$1;", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 新元素开始时自动结束的元素：新的 td/th 结束当前单元格，新的 tr 结束当前行与单元格，
        /// 新的 thead/tbody/tfoot 结束当前行组，新的 p、li、option 结束同名元素。
        /// </summary>
        private static HtmlNode CloseImplied(HtmlNode current, HtmlNode root, string name)
        {
            switch (name)
            {
                case "td":
                case "th":
                    return CloseTo(current, root, new[] { "td", "th" }, new[] { "tr", "table" });
                case "tr":
                    return CloseTo(current, root, new[] { "tr" }, new[] { "table", "thead", "tbody", "tfoot" });
                case "thead":
                case "tbody":
                case "tfoot":
                    return CloseTo(current, root, new[] { "thead", "tbody", "tfoot" }, new[] { "table" });
                case "p":
                case "li":
                case "option":
                    return CloseTo(current, root, new[] { name }, new[] { "table", "td", "th", "div", "ul", "ol", "select" });
            }
            return current;
        }

        private static HtmlNode CloseTo(HtmlNode current, HtmlNode root, string[] closing, string[] boundaries)
        {
            for (HtmlNode node = current; node != root; node = node.Parent)
            {
                if (Array.IndexOf(boundaries, node.Name) >= 0)
                    return current;
                if (Array.IndexOf(closing, node.Name) >= 0)
                    return node.Parent;
            }
            return current;
        }
    }
}
