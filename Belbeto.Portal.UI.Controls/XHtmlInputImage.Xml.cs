/*
 * Saves and restores the control's design-time settings through IXmlSerializable. WriteXml emits
 * one child element per property, and ReadXml consumes them back in exactly the same sequence.
 * ReadElementString checks each element name as it goes, so the two lists must stay in step. A
 * property added, removed or moved in one method has to change in the other at the same position,
 * or reading fails on the first mismatched name. Booleans, integers and the repeat direction
 * travel as text and are parsed back on read.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// The form-configuration XML half of XHtmlInputImage: the shared IXControl elements in the
    /// order of the other X controls, then the image source and the parameter-source and option
    /// settings. Options are written as one Option element each.
    /// </summary>
    public partial class XHtmlInputImage
    {
        #region IXmlSerializable 成员

        public XmlSchema GetSchema()
        {
            // Returning null is the usual IXmlSerializable answer; the layout lives only in the
            // ReadXml and WriteXml pair.
            return null;
        }

        /// <summary>
        /// Same element order as WriteXml.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Unlike WriteXml, reading starts on the wrapping element, so it is consumed here and
            // closed again at the very end.
            reader.ReadStartElement("XHtmlInputImage");
            this.ID = reader.ReadElementString("ID");
            this.ParentId = reader.ReadElementString("ParentId");
            // An empty or non-numeric Trpos or Tdpos makes Convert.ToInt32 throw, which ends the
            // read.
            this.Trpos = Convert.ToInt32(reader.ReadElementString("Trpos"));
            this.Tdpos = Convert.ToInt32(reader.ReadElementString("Tdpos"));

            // An empty ActiveStatus or DisplayStatus leaves the property as it was instead of
            // overwriting it with an empty string.
            string activeStatus = reader.ReadElementString("ActiveStatus");
            if (activeStatus != string.Empty)
                XActiveStatus = activeStatus;
            string dispalyStatus = reader.ReadElementString("DisplayStatus");
            if (dispalyStatus != string.Empty)
                XDisplayStatus = dispalyStatus;

            this.CtrlName = reader.ReadElementString("CtrlName");
            this.DefaultValue = reader.ReadElementString("DefaultValue");
            this.DefaultAct = reader.ReadElementString("DefaultAct");
            // Any text other than True in any letter case, including an empty element, reads as
            // false; WriteXml writes True or False.
            this.IsDataCustom = string.Compare(reader.ReadElementString("IsDataCustom"), bool.TrueString, true) == 0;
            this.XField = reader.ReadElementString("Field");
            this.XTableName = reader.ReadElementString("TableName");
            XReq = string.Compare(reader.ReadElementString("Req"), bool.TrueString, true) == 0;
            Src = reader.ReadElementString("Src");
            Alt = reader.ReadElementString("Alt");
            IsSaveText = string.Compare(reader.ReadElementString("IsSaveText"), bool.TrueString, true) == 0;
            TextField = reader.ReadElementString("TextField");
            ParamType = reader.ReadElementString("ParamType");
            SystemParamId = reader.ReadElementString("SystemParamId");
            ParamTable = reader.ReadElementString("ParamTable");
            ParamValue = reader.ReadElementString("ParamValue");
            ParamText = reader.ReadElementString("ParamText");
            ParamFilter = reader.ReadElementString("ParamFilter");
            ParamSort = reader.ReadElementString("ParamSort");
            Options = new List<string>();
            // The empty-element test has to run before ReadStartElement moves past the element;
            // for a self-closing Options element that call already consumes the whole element, so
            // no end tag is read.
            bool noOption = reader.IsStartElement("Options") && reader.IsEmptyElement;
            reader.ReadStartElement("Options");
            if (!noOption)
            {
                // Collects consecutive Option children in order; the loop stops at the first other
                // node, normally the Options end tag.
                while (reader.IsStartElement("Option"))
                    Options.Add(reader.ReadElementString("Option"));
                reader.ReadEndElement();
            }
            // Enum.Parse expects the enum name that WriteXml writes, such as Vertical; an unknown
            // name throws.
            Direction = (RepeatDirection)Enum.Parse(typeof(RepeatDirection), reader.ReadElementString("Direction"));
            RepeatColumns = Convert.ToInt32(reader.ReadElementString("RepeatColumns"));
            reader.ReadEndElement();
        }

        /// <summary>
        /// The caller writes the wrapping XHtmlInputImage element; only the child elements are
        /// written here.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("ID", this.ID);
            writer.WriteElementString("ParentId", this.ParentId);
            writer.WriteElementString("Trpos", Convert.ToString(this.Trpos));
            writer.WriteElementString("Tdpos", Convert.ToString(this.Tdpos));
            writer.WriteElementString("ActiveStatus", XActiveStatus);
            writer.WriteElementString("DisplayStatus", XDisplayStatus);
            writer.WriteElementString("CtrlName", this.CtrlName);
            writer.WriteElementString("DefaultValue", this.DefaultValue);
            writer.WriteElementString("DefaultAct", this.DefaultAct);
            writer.WriteElementString("IsDataCustom", Convert.ToString(this.IsDataCustom));
            writer.WriteElementString("Field", this.XField);
            writer.WriteElementString("TableName", this.XTableName);
            writer.WriteElementString("Req", Convert.ToString(this.XReq));
            writer.WriteElementString("Src", this.Src);
            writer.WriteElementString("Alt", this.Alt);
            writer.WriteElementString("IsSaveText", Convert.ToString(this.IsSaveText));
            writer.WriteElementString("TextField", this.TextField);
            writer.WriteElementString("ParamType", this.ParamType);
            writer.WriteElementString("SystemParamId", this.SystemParamId);
            writer.WriteElementString("ParamTable", this.ParamTable);
            writer.WriteElementString("ParamValue", this.ParamValue);
            writer.WriteElementString("ParamText", this.ParamText);
            writer.WriteElementString("ParamFilter", this.ParamFilter);
            writer.WriteElementString("ParamSort", this.ParamSort);
            // A null Options list still yields an empty Options element, which ReadXml turns into
            // an empty list, so null does not survive a round trip.
            writer.WriteStartElement("Options");
            if (this.Options != null)
            {
                foreach (string option in this.Options)
                {
                    writer.WriteElementString("Option", option);
                }
            }
            writer.WriteEndElement();
            writer.WriteElementString("Direction", this.Direction.ToString());
            writer.WriteElementString("RepeatColumns", Convert.ToString(this.RepeatColumns));
        }

        #endregion
    }
}
