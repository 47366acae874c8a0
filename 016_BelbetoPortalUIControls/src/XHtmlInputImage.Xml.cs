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
            return null;
        }

        /// <summary>
        /// Reads the children of the XHtmlInputImage element by name, so elements written by an
        /// older version (fewer or in another order) still load; unknown elements are skipped and
        /// an empty element keeps the property's current value.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement("XHtmlInputImage");
            if (isEmpty)
                return;
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                string name = reader.Name;
                if (name == "Options")
                {
                    this.Options = new List<string>();
                    bool noOption = reader.IsEmptyElement;
                    reader.ReadStartElement("Options");
                    if (!noOption)
                    {
                        reader.MoveToContent();
                        while (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "Option")
                                this.Options.Add(reader.ReadElementString("Option"));
                            else
                                reader.Skip();
                            reader.MoveToContent();
                        }
                        reader.ReadEndElement();
                    }
                    reader.MoveToContent();
                    continue;
                }

                string value = reader.ReadElementString();
                switch (name)
                {
                    case "ID": this.ID = value; break;
                    case "ParentId": this.ParentId = value; break;
                    case "Trpos": if (value != string.Empty) this.Trpos = Convert.ToInt32(value); break;
                    case "Tdpos": if (value != string.Empty) this.Tdpos = Convert.ToInt32(value); break;
                    case "ActiveStatus": if (value != string.Empty) this.XActiveStatus = value; break;
                    case "DisplayStatus": if (value != string.Empty) this.XDisplayStatus = value; break;
                    case "CtrlName": this.CtrlName = value; break;
                    case "DefaultValue": this.DefaultValue = value; break;
                    case "DefaultAct": this.DefaultAct = value; break;
                    case "IsDataCustom": this.IsDataCustom = string.Compare(value, bool.TrueString, true) == 0; break;
                    case "Field": this.XField = value; break;
                    case "TableName": this.XTableName = value; break;
                    case "Req": this.XReq = string.Compare(value, bool.TrueString, true) == 0; break;
                    case "Src": this.Src = value; break;
                    case "Alt": this.Alt = value; break;
                    case "IsSaveText": this.IsSaveText = string.Compare(value, bool.TrueString, true) == 0; break;
                    case "TextField": this.TextField = value; break;
                    case "ParamType": this.ParamType = value; break;
                    case "SystemParamId": this.SystemParamId = value; break;
                    case "ParamTable": this.ParamTable = value; break;
                    case "ParamValue": this.ParamValue = value; break;
                    case "ParamText": this.ParamText = value; break;
                    case "ParamFilter": this.ParamFilter = value; break;
                    case "ParamSort": this.ParamSort = value; break;
                    case "Direction":
                        RepeatDirection direction;
                        if (Enum.TryParse<RepeatDirection>(value, false, out direction))
                            this.Direction = direction;
                        break;
                    case "RepeatColumns": if (value != string.Empty) this.RepeatColumns = Convert.ToInt32(value); break;
                }
                reader.MoveToContent();
            }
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
