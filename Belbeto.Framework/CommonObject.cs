/*
 * Serialises lists of loosely typed objects to and from XML: a root element holding o elements,
 * whose attributes carry each object's id, name and extra attributes. CommonObjectCollection runs
 * the element loop and hands each element's attributes to CommonObject.ReadXml and WriteXml.
 * GetXml and GetObject wrap the round trip through SerializeObjectWrapper.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace Belbeto.Framework
{
    [XmlRoot("root")]
    public class CommonObjectCollection : List<CommonObject>, IXmlSerializable
    {
        #region IXmlSerializable 成员

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Steps from the root start tag onto its first child. The loop then stops at the first
            // element not named o.
            reader.Read();

            while (reader.Name == "o")
            {
                XmlSerializer serial = new XmlSerializer(typeof(CommonObject));
                CommonObject f = (CommonObject)serial.Deserialize(reader);
                this.Add(f);

                // CommonObject.ReadXml leaves the reader on an attribute, and ReadToNextSibling
                // works from the element, so the reader must be moved back first.
                reader.MoveToElement();

                if (!reader.ReadToNextSibling("o"))
                {
                    reader.Read();
                    break;
                }
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            foreach (CommonObject obj in this)
            {
                writer.WriteStartElement("o");

                obj.WriteXml(writer);

                writer.WriteEndElement();
            }
        }

        public string GetXml()
        {
            return SerializeObjectWrapper.SerializeToXml(this, typeof(CommonObjectCollection));
        }
        #endregion

        public static CommonObjectCollection GetObject(string xml)
        {
            return SerializeObjectWrapper.DesializeFromXml(xml, typeof(CommonObjectCollection)) as CommonObjectCollection;
        }
    }

    [XmlRoot("o")]
    public class CommonObject : IXmlSerializable
    {
        private Dictionary<string, object> _exattr = null;

        public CommonObject()
        {
            _exattr = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public Dictionary<string, object> ExAttr { get { return _exattr; } set { _exattr = value; } }

        #region IXmlSerializable 成员

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Every attribute, id and name included, is also copied into ExAttr, so after a read
            // ExAttr["id"] equals Id. The dictionary ignores case, so two attributes that differ
            // only in case make Add throw ArgumentException.
            if (reader.HasAttributes)
            {
                Id = reader.GetAttribute("id");
                Name = reader.GetAttribute("name");

                for (int i = 0; i < reader.AttributeCount; i++)
                {
                    reader.MoveToAttribute(i);
                    _exattr.Add(reader.Name, reader.Value);
                }
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteAttributeString("id", Id);
            writer.WriteAttributeString("name", Name);

            foreach (KeyValuePair<string, object> pair in _exattr)
            {
                // id and name are skipped here because they were already written above. The
                // case-insensitive comparison matches the dictionary's key comparer, so an "ID"
                // entry is skipped too.
                if (string.Compare(pair.Key, "id", true) != 0 && string.Compare(pair.Key, "name", true) != 0)
                    writer.WriteAttributeString(pair.Key, Convert.ToString(pair.Value));
            }
        }
        #endregion
    }
}
