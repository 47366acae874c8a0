/*
 * Pretty-prints XML text: input carrying an XML declaration is parsed into an XmlDocument and
 * written back indented, and anything else is returned untouched.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;

namespace Belbeto.SOA
{
    public class UXMLFormat
    {
        public static string FormatXML(string XMLstring)
        {
            // Only text containing the declaration is reformatted; malformed XML that does contain
            // it makes LoadXml throw.
            if (!XMLstring.Contains("<?xml version"))
                return XMLstring;

            XmlDocument xmlDoc = GetXmlDocument(XMLstring);
            return ConvertXmlDocumentTostring(xmlDoc);
        }

        //格式化Xml文字

        private static string ConvertXmlDocumentTostring(XmlDocument xmlDocument)
        {
            MemoryStream stream = new MemoryStream();
            XmlTextWriter xtw = new XmlTextWriter(stream, null);
            xtw.Formatting = System.Xml.Formatting.Indented;  //xml格式设置对齐，将Formatting的值改为System.Xml.Formatting.None将不会对齐XML
            xmlDocument.Save(xtw);
            StreamReader sr =new StreamReader(stream);
            // Saving leaves the stream at its end, so it is rewound before reading; without this
            // ReadToEnd would return an empty string.
            stream.Position=0;
            string resultStr = sr.ReadToEnd();
            sr.Close();
            stream.Close();
            return resultStr;
        }

        //把字符串转换为XmlDocument 对象

        private static XmlDocument GetXmlDocument(string xmlString)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlString);
            return xmlDocument;
        }
    }
}
