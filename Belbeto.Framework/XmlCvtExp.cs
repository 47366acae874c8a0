/*
 * Extracts text from an XML document according to CvtType. In Node mode it runs the XPath against
 * the root element and joins the selected node values with commas. In any other mode it applies
 * the XSLT held in the Xslt property to the whole document and returns the transformed output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Belbeto.Framework
{
    /// <summary>
    /// Xml转换器表达式。
    /// 属性XPath针对转换类型为节点（取节点的值）。
    /// 属性Xslt针对转换类型为递归。
    /// </summary>
    public class XmlCvtExp
    {
        /// <summary>
        /// 获取或设置转换类型－Node时，使用XPath查询。
        /// </summary>
        public string XPath { get; set; }

        /// <summary>
        /// 获取或设置转换类型－Recursion时，使用XSLT进行递归。
        /// </summary>
        public string Xslt { get; set; }

        /// <summary>
        /// 获取或设置转换类型。
        /// </summary>
        public XmlCvtType CvtType { get; set; }

        /// <summary>
        /// 解析表达式。
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public string Resolve(XmlDocument xml)
        {
            //使用XPath取出节点内容
            XmlElement xmlRoot = xml.DocumentElement;
            if (this.CvtType == XmlCvtType.Node)
            {
                //取出节点
                XmlNodeList nodes = xmlRoot.SelectNodes(this.XPath);
                //装载节点到列表
                List<string> values = new List<string>();
                foreach (XmlNode node in nodes)
                {
                    // node.Value is null for element nodes, so the XPath must select text or
                    // attribute nodes: //item/@id over two items with ids 1 and 2 gives "1,2", and
                    // no matches give an empty string.
                    values.Add(node.Value);
                }
                //以逗号拼接
                return string.Join(",", values.ToArray());
            }
            else
            {
                XPathNavigator xpathNavigator = xml.CreateNavigator();
                //UTF-8BOM编码不带BOM
                Encoding encoding = new UTF8Encoding(false);
                using (MemoryStream sm = new MemoryStream(encoding.GetBytes(this.Xslt)))
                using (XmlReader xslReader = XmlReader.Create(sm))
                {
                    // The stylesheet is compiled again on every call, and the transform receives
                    // no arguments.
                    XslCompiledTransform xt = new XslCompiledTransform();
                    xt.Load(xslReader);
                    StringWriter stringWriter = new StringWriter();
                    xt.Transform(xpathNavigator, null, stringWriter);
                    return stringWriter.ToString();
                }
            }
        }
    }
}
