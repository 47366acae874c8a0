using System;
using System.Collections.Generic;
using System.Text;

namespace Belbeto.OpenXml.HtmlConverter
{
    /// <summary>
    /// HTML 文档树的节点：元素（Name 为小写标签名）或文本（Name 为 null，Text 为解码后的文本）。
    /// </summary>
    public class HtmlNode
    {
        public HtmlNode(string name)
        {
            this.Name = name;
            this.Attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            this.Children = new List<HtmlNode>();
        }

        /// <summary>
        /// 小写标签名；文本节点为 null
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 文本节点的文本
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 属性（名称不区分大小写，值已解码）
        /// </summary>
        public Dictionary<string, string> Attributes { get; private set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public List<HtmlNode> Children { get; private set; }

        /// <summary>
        /// 父节点
        /// </summary>
        public HtmlNode Parent { get; set; }

        /// <summary>
        /// 是否文本节点
        /// </summary>
        public bool IsText
        {
            get { return this.Name == null; }
        }

        /// <summary>
        /// 取属性值，没有时为 null
        /// </summary>
        public string GetAttribute(string name)
        {
            string value;
            return this.Attributes.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// 取整数属性值（如 colspan），没有或无效时为 defaultValue
        /// </summary>
        public int GetIntAttribute(string name, int defaultValue)
        {
            int value;
            string text = GetAttribute(name);
            if (text != null && int.TryParse(text.Trim(), out value) && value > 0)
                return value;
            return defaultValue;
        }

        /// <summary>
        /// 是否由样式或 hidden 属性隐藏（display:none）
        /// </summary>
        public bool IsHidden
        {
            get
            {
                if (this.IsText) return false;
                if (this.Name == "input" && string.Compare(GetAttribute("type"), "hidden", StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
                if (this.Attributes.ContainsKey("hidden")) return true;
                string style = GetAttribute("style");
                return style != null && style.Replace(" ", string.Empty).IndexOf("display:none", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        /// <summary>
        /// 节点内的可见文本：连续空白合并为一个空格，br 与块元素换行；隐藏元素、脚本和样式不计，
        /// 文本框、按钮取其 value，下拉框取选中项文本。
        /// </summary>
        public string InnerText
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                AppendText(this, builder);
                return builder.ToString().Trim();
            }
        }

        private static readonly HashSet<string> blockNames = new HashSet<string> { "p", "div", "li", "tr", "h1", "h2", "h3", "h4", "h5", "h6", "table", "ul", "ol" };

        private static void AppendText(HtmlNode node, StringBuilder builder)
        {
            if (node.IsText)
            {
                foreach (char c in node.Text)
                {
                    if (char.IsWhiteSpace(c) && c != '\u00a0')
                    {
                        if (builder.Length > 0 && builder[builder.Length - 1] != ' ' && builder[builder.Length - 1] != '\n')
                            builder.Append(' ');
                    }
                    else
                        builder.Append(c == '\u00a0' ? ' ' : c);
                }
                return;
            }
            if (node.IsHidden) return;
            switch (node.Name)
            {
                case "br":
                    TrimEndSpace(builder);
                    builder.Append('\n');
                    return;
                case "input":
                    string type = (node.GetAttribute("type") ?? "text").ToLowerInvariant();
                    if (type == "text" || type == "button" || type == "submit")
                        builder.Append(node.GetAttribute("value"));
                    return;
                case "select":
                    foreach (HtmlNode option in node.Descendants("option"))
                    {
                        if (option.Attributes.ContainsKey("selected"))
                        {
                            AppendText(option, builder);
                            break;
                        }
                    }
                    return;
                case "textarea":
                    foreach (HtmlNode child in node.Children) AppendText(child, builder);
                    return;
            }
            bool block = blockNames.Contains(node.Name);
            if (block && builder.Length > 0 && builder[builder.Length - 1] != '\n')
            {
                TrimEndSpace(builder);
                builder.Append('\n');
            }
            foreach (HtmlNode child in node.Children)
                AppendText(child, builder);
            if (block && builder.Length > 0 && builder[builder.Length - 1] != '\n')
            {
                TrimEndSpace(builder);
                builder.Append('\n');
            }
        }

        private static void TrimEndSpace(StringBuilder builder)
        {
            while (builder.Length > 0 && builder[builder.Length - 1] == ' ')
                builder.Length--;
        }

        /// <summary>
        /// 子孙元素中名为 name 的元素（文档顺序）
        /// </summary>
        public IEnumerable<HtmlNode> Descendants(string name)
        {
            foreach (HtmlNode child in this.Children)
            {
                if (child.IsText) continue;
                if (child.Name == name) yield return child;
                foreach (HtmlNode node in child.Descendants(name))
                    yield return node;
            }
        }
    }
}
