/*
 * Hidden HTML input that carries the common form-control properties and round-trips them through
 * XML. WriteXml emits a fixed sequence of child elements and ReadXml consumes the same sequence in
 * the same order, so the two methods must change together. ReadXml treats DefaultAct and
 * IsDataCustom as optional and leaves the status expressions untouched when their stored text is
 * empty.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;

namespace Belbeto.Portal.UI.Controls
{
    public class XHtmlInputHidden : HtmlInputHidden, IXControl, IXmlSerializable
    {
        public string XActiveStatus
        {
            get;
            set;
        }

        public string XDisplayStatus
        {
            get;
            set;
        }

        public string ParentId
        {
            get;
            set;
        }

        public int Trpos
        {
            get;
            set;
        }

        public int Tdpos
        {
            get;
            set;
        }

        public string CtrlName
        {
            get;
            set;
        }

        public string DefaultValue
        {
            get;
            set;
        }

        public string DefaultAct
        {
            get;
            set;
        }

        public bool IsDataCustom
        {
            get;
            set;
        }

        public string XField
        {
            get;
            set;
        }

        public string XTableName
        {
            get;
            set;
        }

        public bool XReq
        {
            get;
            set;
        }

        #region IXmlSerializable 成员

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Expects the wrapper element XHtmlInputHidden around the children; WriteXml writes
            // only the children, leaving the wrapper to its caller.
            reader.ReadStartElement("XHtmlInputHidden");
            this.ID = reader.ReadElementString("ID");
            this.ParentId = reader.ReadElementString("ParentId");
            // Trpos and Tdpos must hold integers; an empty or non-numeric element makes
            // Convert.ToInt32 throw FormatException.
            this.Trpos = Convert.ToInt32(reader.ReadElementString("Trpos"));
            this.Tdpos = Convert.ToInt32(reader.ReadElementString("Tdpos"));

            // An empty ActiveStatus element keeps the current value instead of overwriting it with
            // an empty string; DisplayStatus below works the same way.
            string activeStatus = reader.ReadElementString("ActiveStatus");
            if (activeStatus != string.Empty)
                XActiveStatus = activeStatus;
            string dispalyStatus = reader.ReadElementString("DisplayStatus");
            if (dispalyStatus != string.Empty)
                XDisplayStatus = dispalyStatus;

            this.CtrlName = reader.ReadElementString("CtrlName");
            this.DefaultValue = reader.ReadElementString("DefaultValue");

            // DefaultAct is optional: it is read only when the reader already sits on an element
            // of that name, otherwise the next required element is read.
            if (reader.Name == "DefaultAct")
                DefaultAct = reader.ReadElementString("DefaultAct"); 

            if (reader.Name == "IsDataCustom")
            {
                // Case-insensitive match against "True", which is what WriteXml writes for true;
                // "true" or "TRUE" also give true, any other text gives false.
                this.IsDataCustom = string.Compare(reader.ReadElementString("IsDataCustom"), bool.TrueString, true) == 0;
            }

            // The XML names Field and TableName map to XField and XTableName and are required at
            // this point.
            this.XField = reader.ReadElementString("Field");
            this.XTableName = reader.ReadElementString("TableName");

            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Element order here must match ReadXml, which reads strictly in sequence and fails on
            // an unexpected element name.
            writer.WriteElementString("ID", this.ID);
            writer.WriteElementString("ParentId", this.ParentId);
            writer.WriteElementString("Trpos", Convert.ToString(this.Trpos));
            writer.WriteElementString("Tdpos", Convert.ToString(this.Tdpos));
            writer.WriteElementString("ActiveStatus", XActiveStatus);
            writer.WriteElementString("DisplayStatus", XDisplayStatus);
            writer.WriteElementString("CtrlName", this.CtrlName);
            writer.WriteElementString("DefaultValue", this.DefaultValue);
            writer.WriteElementString("DefaultAct", DefaultAct);
            writer.WriteElementString("IsDataCustom", Convert.ToString(this.IsDataCustom));
            writer.WriteElementString("Field", this.XField);
            writer.WriteElementString("TableName", this.XTableName);
        }

        #endregion
    }
}
