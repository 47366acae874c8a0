/*
 * Generic HTML element used as a form label, carrying the common control properties plus a ReqStar
 * flag. Its XML round trip covers a reduced set: ID, ParentId, positions, the two status
 * expressions, DefaultValue and ReqStar. ReadXml reads these in WriteXml's order, keeps current
 * status values when the stored text is empty and treats ReqStar as optional.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace Belbeto.Portal.UI.Controls
{
    public class XLabel : HtmlGenericControl, IXControl, IXmlSerializable
    {
        /// <summary>
        /// The parameterless HtmlGenericControl constructor gives the element the span tag.
        /// </summary>
        public XLabel()
            : base()
        { }

        #region IXControl 成员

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

        #endregion

        #region XLabel 特有属性

        /// <summary>
        /// Flag persisted as "True" or "False" in the label's XML.
        /// </summary>
        public bool ReqStar
        {
            get;
            set;
        }

        #endregion

        #region IXmlSerializable 成员

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Expects the wrapper element XLabel; WriteXml writes only the children.
            reader.ReadStartElement("XLabel");
            this.ID = reader.ReadElementString("ID");
            this.ParentId = reader.ReadElementString("ParentId");
            // Positions must be integers; empty or non-numeric text throws FormatException.
            this.Trpos = Convert.ToInt32(reader.ReadElementString("Trpos"));
            this.Tdpos = Convert.ToInt32(reader.ReadElementString("Tdpos"));

            string activeStatus = reader.ReadElementString("ActiveStatus");
            if (activeStatus != string.Empty)
                XActiveStatus = activeStatus;
            string dispalyStatus = reader.ReadElementString("DisplayStatus");
            if (dispalyStatus != string.Empty)
                XDisplayStatus = dispalyStatus;

            
            // DefaultValue follows DisplayStatus directly; CtrlName, Field and TableName are not
            // part of the label's XML.
            DefaultValue = reader.ReadElementString("DefaultValue");
            // ReqStar is read only when present; any casing of "true" sets it, other text clears
            // it, and when absent it keeps its current value.
            if (reader.Name == "ReqStar")
                ReqStar = string.Compare(reader.ReadElementString("ReqStar"), bool.TrueString, true) == 0;
            // Closes the XLabel wrapper.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("ID", this.ID);
            writer.WriteElementString("ParentId", this.ParentId);
            writer.WriteElementString("Trpos", Convert.ToString(this.Trpos));
            writer.WriteElementString("Tdpos", Convert.ToString(this.Tdpos));
            writer.WriteElementString("ActiveStatus", XActiveStatus);
            writer.WriteElementString("DisplayStatus", XDisplayStatus);
            writer.WriteElementString("DefaultValue", this.DefaultValue);
            // Written last, matching its optional read at the end of ReadXml.
            writer.WriteElementString("ReqStar", Convert.ToString(ReqStar));
        }
        #endregion
    }
}
