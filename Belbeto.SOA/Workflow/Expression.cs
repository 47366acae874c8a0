using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;
using System.Runtime.Serialization;

using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;

namespace Belbeto.SOA.Workflow
{
    /// <summary>
    /// XPDL表达式基类
    /// </summary>
    [Serializable]
    public class XPDLExp : IXPDLElement
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// 参与者表达式
    /// </summary>
    [Serializable]
    public class ParticipantExp : XPDLExp, ILocalizable
    {
        /// <summary>
        /// Code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// OrgId
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// OrgName
        /// </summary>
        public string OrgName { get; set; }

        /// <summary>
        /// PosUnitId
        /// </summary>
        public string PosUnitId { get; set; }

        /// <summary>
        /// GroupCode
        /// </summary>
        public string GroupCode { get; set; }

        /// <summary>
        /// 参与者类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 参与者角色
        /// </summary>
        public string Role { get; set; }

        /// <summary>
        /// 本地化名称
        /// </summary>
        public string LocalizedNames { get; set; }

        /// <summary>
        /// 本地化组织名称
        /// </summary>
        public string LocalizedOrgName { get; set; }

        /// <summary>
        /// 本地化角色
        /// </summary>
        public string LocalizedRole { get; set; }
    }

    /// <summary>
    /// 转移表达式
    /// </summary>
    [Serializable]
    public class TransitionExp : XPDLExp
    {
        /// <summary>
        /// From活动的ID
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// To 活动的ID
        /// </summary>
        public string To { get; set; }
    }

    /// <summary>
    /// 活动表达式
    /// </summary>
    [Serializable]
    public class ActivityExp : XPDLExp, ILocalizable
    {
        /// <summary>
        /// 用户选择模式
        /// </summary>
        public Object ChoiceMode { get; set; }

        /// <summary>
        /// 导向模式
        /// </summary>
        public Object Orientation { get; set; }

        /// <summary>
        /// 参与者名称
        /// </summary>
        public string PartName { get; set; }

        /// <summary>
        /// 活动执行程序名称 Plugin Name
        /// </summary>
        public string Performer { get; set; }

        /// <summary>
        /// 活动类型 Normal or Automic
        /// </summary>
        public string ActType { get; set; }

        /// <summary>
        /// 多个参与者标识
        /// </summary>
        public bool PartMore { get; set; }

        /// <summary>
        /// 是否允许参与者手动增加
        /// </summary>
        public bool AddParts { get; set; }

        /// <summary>
        /// 实例化名称
        /// </summary>
        public string InstName { get; set; }

        /// <summary>
        /// 选择参与者方式
        /// </summary>
        public Object PartMode { get; set; }

        /// <summary>
        /// 本地化名称
        /// </summary>
        public string LocalizedNames { get; set; }

        /// <summary>
        /// 参与者表达式本地化名称
        /// </summary>
        public string PartLocalizedNames { get; set; }
    }

    /// <summary>
    /// 参与者选择表达式
    /// </summary>
    [Serializable]
    public class ParticipantChoiceExp : Dictionary<ActivityExp, List<ParticipantExp>>, IXmlSerializable
    {
        /// <summary>
        /// 初始化 ParticipantChoiceExp 类的新实例。
        /// </summary>
        public ParticipantChoiceExp() : base() { }
        /// <summary>
        /// 使用指定字典中的元素初始化 ParticipantChoiceExp 类的新实例。
        /// </summary>
        /// <param name="dictionary"></param>
        public ParticipantChoiceExp(IDictionary<ActivityExp, List<ParticipantExp>> dictionary) : base(dictionary) { }
        /// <summary>
        /// 使用指定的 IEqualityComparer 初始化 ParticipantChoiceExp 类的新实例
        /// </summary>
        /// <param name="comparer">比较key时使用的 IEqualityComparer 实现；或者为 null（对于键类型采用默认的 EqualityComparer）。</param>
        public ParticipantChoiceExp(IEqualityComparer<ActivityExp> comparer) : base(comparer) { }
        /// <summary>
        /// 使用指定的初始容量初始化 ParticipantChoiceExp 类的新实例
        /// </summary>
        /// <param name="capacity"></param>
        public ParticipantChoiceExp(int capacity) : base(capacity) { }
        /// <summary>
        /// 使用指定的初始容量和相等比较器初始化 ParticipantChoiceExp 类的实例
        /// </summary>
        /// <param name="capacity">ParticipantChoiceExp 可包含的初始元素数。</param>
        /// <param name="comparer">欲与之比较的 IEqualityComparer 实现；或者为 null（对于键类型采用默认的 EqualityComparer）。</param>
        public ParticipantChoiceExp(int capacity, IEqualityComparer<ActivityExp> comparer) : base(capacity, comparer) { }
        /// <summary>
        /// 用序列化数据初始化ParticipantChoiceExp类的新实例。
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ParticipantChoiceExp(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        static XmlSerializer partListSerializer;
        static Type[] partListSerializerTypes;
        static readonly object partListSerializerLock = new object();

        private static XmlSerializer GetPartListSerializer()
        {
            lock (partListSerializerLock)
            {
                if (partListSerializer == null || partListSerializerTypes != extraTypes)
                {
                    partListSerializer = new XmlSerializer(typeof(List<ParticipantExp>), extraTypes);
                    partListSerializerTypes = extraTypes;
                }
                return partListSerializer;
            }
        }

        /// <summary>
        /// Extra types let the participant list serializer handle types derived from
        /// ParticipantExp.
        /// </summary>
        static Type[] extraTypes;

        public static Type[] ExtraTypes
        {
            // Only the first assignment takes effect; later values are ignored so the serializers
            // keep one consistent set of types.
            set
            {
                if (extraTypes == null)
                    extraTypes = value;
            }
        }

        /// <summary>
        /// Expects the layout written by WriteXml: a sequence of item elements, each holding a key
        /// with an ActivityExp and a value with a participant list.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            System.Xml.Serialization.XmlSerializer actSer =
            new XmlSerializer(typeof(ActivityExp));
            System.Xml.Serialization.XmlSerializer partSerl =
            GetPartListSerializer();


            // An empty wrapper element, or no further content, yields an empty dictionary.
            bool wasEmpty = reader.IsEmptyElement;
            if (!reader.Read() || wasEmpty)
            {
                return;
            }

            // Deserialize each item in the dictionary.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                // Move past the wrapper tags for the key and item.
                reader.ReadStartElement("item");

                // Deserialize each key by locating the Key type in the list of device element types
                // and using an XmlSerializer.
                reader.ReadStartElement("key");
                // Keys use reference equality unless ActivityExp overrides it, so each
                // deserialized key is a new entry.
                ActivityExp key = (ActivityExp)actSer.Deserialize(reader);
                reader.ReadEndElement();

                // Deserialize each value.
                reader.ReadStartElement("value");
                List<ParticipantExp> value =
                (List<ParticipantExp>)partSerl.Deserialize(reader);
                reader.ReadEndElement();

                // Closes the item element after its key and value have been read.
                reader.ReadEndElement();

                // Add the deserialized key and value to the dictionary.
                this.Add(key, value);
                // Skips whitespace so the loop test sees the next item or the wrapper's end
                // element.
                reader.MoveToContent();
            }
            // Consumes the wrapper's end tag so the caller's reader is positioned after this
            // element.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes only the items; the caller writes the wrapper element around them.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Create an XmlSerializer with customer value type of the dictionary.
            System.Xml.Serialization.XmlSerializer actSer =
                new System.Xml.Serialization.XmlSerializer(typeof(ActivityExp));
            System.Xml.Serialization.XmlSerializer partSer =
                GetPartListSerializer();

            foreach (ActivityExp key in this.Keys)
            {
                writer.WriteStartElement("item");

                writer.WriteStartElement("key");
                actSer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                List<ParticipantExp> value = this[key];
                partSer.Serialize(writer, value);
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Builds a simpler summary document with only ids, names and organisations, not readable
        /// by ReadXml.
        /// </summary>
        public System.Xml.XmlDocument GetXml()
        {
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();

            //根节点
            System.Xml.XmlElement xmlelem = xmlDoc.CreateElement("", "Activities", "");
            xmlDoc.AppendChild(xmlelem);

            //写子节点
            foreach (var act in this)
            {
                System.Xml.XmlElement xmlelem2 = xmlDoc.CreateElement("", "Activity", "");
                xmlDoc.DocumentElement.AppendChild(xmlelem2);

                System.Xml.XmlAttribute xmlattr = xmlDoc.CreateAttribute("ID");
                xmlattr.Value = act.Key.Id;
                xmlelem2.Attributes.Append(xmlattr);
                System.Xml.XmlAttribute xmlattr2 = xmlDoc.CreateAttribute("Name");
                xmlattr2.Value = act.Key.Name;
                xmlelem2.Attributes.Append(xmlattr2);

                foreach (ParticipantExp part in act.Value)
                {
                    System.Xml.XmlElement xmlelem3 = xmlDoc.CreateElement("", "Participant", "");

                    System.Xml.XmlAttribute xmlattr3 = xmlDoc.CreateAttribute("ID");
                    xmlattr3.Value = part.Id;
                    xmlelem3.Attributes.Append(xmlattr3);

                    System.Xml.XmlAttribute xmlattr4 = xmlDoc.CreateAttribute("Name");
                    xmlattr4.Value = part.Name;
                    xmlelem3.Attributes.Append(xmlattr4);

                    System.Xml.XmlAttribute xmlattr5 = xmlDoc.CreateAttribute("OrgId");
                    // OrgId is optional and is written as is.
                    xmlattr5.Value = part.OrgId;
                    xmlelem3.Attributes.Append(xmlattr5);

                    System.Xml.XmlAttribute xmlattr6 = xmlDoc.CreateAttribute("OrgName");
                    xmlattr6.Value = part.OrgName;
                    xmlelem3.Attributes.Append(xmlattr6);

                    xmlelem2.AppendChild(xmlelem3);
                }
            }

            return xmlDoc;
        }
    }
}
