/*
 * Text input control with the common form-control properties, form-style settings and an XML round
 * trip. The constructor seeds an active-status expression and left alignment; ReadXml keeps that
 * active-status default when the stored value is empty. Render outputs the normal input while
 * enabled; when disabled it writes a read-only, borderless text input by hand, dropping the req
 * and disabled attributes and turning certain date CSS classes into fixed widths. WriteXml and
 * ReadXml share one element order that must stay in step.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using Belbeto.Framework;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// Designer markup inserted when the control is dropped from the toolbox; {0} is replaced by
    /// the registered tag prefix.
    /// </summary>
    [ToolboxData("<{0}:XHtmlInputText runat=server></{0}:XHtmlInputText>")]
    public class XHtmlInputText : HtmlInputText, IXControl, IXmlSerializable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public XHtmlInputText()
        {
            // Default active-status expression; ReadXml replaces it only when the stored
            // ActiveStatus is non-empty.
            XActiveStatus = "(23.*)";
            // Stored as the enum name string "Left", not the enum value.
            TextAlign = System.Web.UI.WebControls.TextAlign.Left.ToString();
        }


        /// <summary>
        /// 表单样式：对齐方式
        /// </summary>
        public string TextAlign { get; set; }
        /// <summary>
        /// 表单样式：数据类型
        /// </summary>
        public string DataType { get; set; }


        /// <summary>
        /// 表单样式:是否只读
        /// </summary>
        public bool IsReadOnly { get; set; }
         
        /// <summary>
        /// 表单样式:列宽
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 表单样式:文本类型
        /// </summary>
        public int TextType { get; set; }
        /// <summary>
        /// 表单样式:添加的正则表达式类型
        /// </summary>
        public RegexType RegexType { get; set; }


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

        protected override void Render(HtmlTextWriter writer)
        {
            // Enabled inputs use the standard HtmlInputText output unchanged.
            if (!this.Disabled)
                base.Render(writer);
            else
            {
                // Copies every attribute except req and disabled, compared case-insensitively, so
                // the disabled output carries neither marker; the value attribute is copied with
                // the rest.
                foreach (string key in this.Attributes.Keys)
                {
                    if (string.Compare(key, "req", true) != 0 && string.Compare(key, "disabled", true) != 0)
                    {
                        // For the four date classes the class attribute itself is dropped and only
                        // a width style is written: 70px for date, comparedate and yearmonthdate,
                        // 120px for wholedate, 40px for yeardate; any other class is copied as is.
                        if (string.Compare(key, "class", true) == 0)
                        {
                            if (string.Compare(this.Attributes[key], "kpms-textbox-date", true) == 0
                                || string.Compare(this.Attributes[key], "kpms-textbox-comparedate", true) == 0)
                            {
                                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "70px");
                            }
                            else if (string.Compare(this.Attributes[key], "kpms-textbox-wholedate", true) == 0)
                            {
                                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "120px");
                            }
                            else if (string.Compare(this.Attributes[key], "kpms-textbox-yeardate", true) == 0)
                            {
                                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "40px");
                            }
                            else if (string.Compare(this.Attributes[key], "kpms-textbox-yearmonthdate", true) == 0)
                            {
                                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "70px");
                            }
                            else
                            {
                                writer.AddAttribute(key, this.Attributes[key]);
                            }
                        }
                        else
                        {
                            writer.AddAttribute(key, this.Attributes[key]);
                        }
                    }
                }
                // Name is set from UniqueID so the value still posts back under the control's
                // name; browsers submit readonly inputs but not disabled ones.
                string uniqueId = this.UniqueID;
                if (uniqueId != null)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, uniqueId);
                }
                // Custom isDisabled attribute stands in for the real disabled attribute, which was
                // filtered out above.
                writer.AddAttribute("isDisabled", "true");
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
                writer.AddStyleAttribute("border", "none");
                // Id comes from ClientID and type is forced to text whatever the original input
                // type.
                writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                // Attributes and styles queued above attach to this tag; it is closed at once with
                // no content.
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
            }
        }

        #region IXmlSerializable 成员

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Reads the same element sequence WriteXml writes; each ReadElementString throws if
            // the next element has another name.
            reader.ReadStartElement("XHtmlInputText");
            this.ID = reader.ReadElementString("ID");
            this.ParentId = reader.ReadElementString("ParentId");
            this.Trpos = Convert.ToInt32(reader.ReadElementString("Trpos"));
            this.Tdpos = Convert.ToInt32(reader.ReadElementString("Tdpos"));

            string activeStatus = reader.ReadElementString("ActiveStatus");
            if (activeStatus != string.Empty)
                XActiveStatus = activeStatus;
            string dispalyStatus = reader.ReadElementString("DisplayStatus");
            if (dispalyStatus != string.Empty)
                XDisplayStatus = dispalyStatus;

            this.CtrlName = reader.ReadElementString("CtrlName");
            this.DefaultValue = reader.ReadElementString("DefaultValue");

            if (reader.Name == "DefaultAct")
                DefaultAct = reader.ReadElementString("DefaultAct");  

            if (reader.Name == "IsDataCustom")
            {
                this.IsDataCustom = string.Compare(reader.ReadElementString("IsDataCustom"), bool.TrueString, true) == 0;
            }

            this.XField = reader.ReadElementString("Field");
            this.XTableName = reader.ReadElementString("TableName");
            // Req, Width, DataType, MaxLength, TextAlign, IsReadOnly and TextType are required
            // after TableName, unlike the optional DefaultAct and IsDataCustom.
            XReq = string.Compare(reader.ReadElementString("Req"), bool.TrueString, true) == 0;
            string width = reader.ReadElementString("Width");
            // An empty Width keeps the current value, which starts at 0; non-numeric text throws
            // FormatException.
            if (width != string.Empty)
                Width = Convert.ToInt32(width);
            DataType = reader.ReadElementString("DataType");
            // MaxLength is the HtmlInputText base property and is applied only when the element is
            // non-empty.
            string maxLength = reader.ReadElementString("MaxLength");
            if (maxLength != string.Empty)
                MaxLength = Convert.ToInt32(maxLength);
            // Taken as is, so an empty TextAlign element replaces the constructor's "Left" with an
            // empty string.
            TextAlign = reader.ReadElementString("TextAlign");
            IsReadOnly = string.Compare(reader.ReadElementString("IsReadOnly"), bool.TrueString, true) == 0;
            string textType = reader.ReadElementString("TextType");
            if (textType != string.Empty)
                TextType = Convert.ToInt32(textType);
            // RegexType is optional. TryParse is case-sensitive here, and on failure per holds
            // default(RegexType), so an unknown or empty name sets RegexType to its zero value
            // rather than leaving it unchanged.
            if (reader.Name == "RegexType")
            {
                string reType = reader.ReadElementString("RegexType");
                RegexType per;
                Enum.TryParse<RegexType>(reType, false, out per);
                RegexType = per;
            }
            // Closes the XHtmlInputText wrapper opened at the start.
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
            writer.WriteElementString("CtrlName", this.CtrlName);
            writer.WriteElementString("DefaultValue", this.DefaultValue);
            writer.WriteElementString("DefaultAct", this.DefaultAct);
            writer.WriteElementString("IsDataCustom", Convert.ToString(this.IsDataCustom));
            writer.WriteElementString("Field", this.XField);
            writer.WriteElementString("TableName", this.XTableName);
            // Booleans are written as "True" or "False" and integers in decimal, matching the
            // parsing in ReadXml.
            writer.WriteElementString("Req", Convert.ToString(XReq));
            writer.WriteElementString("Width", Convert.ToString(Width));
            writer.WriteElementString("DataType", DataType);
            writer.WriteElementString("MaxLength", Convert.ToString(MaxLength));
            writer.WriteElementString("TextAlign", TextAlign);
            writer.WriteElementString("IsReadOnly", Convert.ToString(IsReadOnly));
            writer.WriteElementString("TextType", Convert.ToString(TextType));
            // Written as the enum member name, which ReadXml parses back case-sensitively.
            writer.WriteElementString("RegexType", RegexType.ToString());
        }

        #endregion
    }
}
