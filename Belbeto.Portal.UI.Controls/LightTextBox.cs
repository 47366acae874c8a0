/*
 * Text box that keeps normal rendering while enabled. When disabled it writes its own read-only,
 * borderless input or textarea under the same name, so the value is still posted. Date-style CSS
 * classes are replaced by fixed widths. In PreRender, regex and message attributes built from
 * DataType, and a maxtext attribute for multi-line mode, are added to the element.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Belbeto.Framework;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:LightTextBox runat=server></{0}:LightTextBox>")]
    public class LightTextBox : TextBox 
    {
        public LightTextBox()
        {
            // Markup that sets CssClass overrides this default, because properties are applied
            // after construction.
            this.CssClass = "kpms-textbox";          

           
        }

        public RegexType DataType
        {
            get
            {
                if (this.ViewState["DataType"] != null)
                {
                    // The type is stored as an int and cast back; an unset value means no
                    // validation attributes.
                    return (RegexType)(int)this.ViewState["DataType"];
                }
                return RegexType.None;
            }
            set { this.ViewState["DataType"] = (int)value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.Enabled)
            {
                base.Render(writer);
            }
            else
            {
                // Copies every attribute except "req" and "disabled", compared without case, so a
                // disabled box carries no required marker and no disabled attribute.
                foreach (string key in this.Attributes.Keys)
                {
                    if (string.Compare(key, "req", true) != 0 && string.Compare(key, "disabled", true) != 0)
                    {
                        writer.AddAttribute(key, this.Attributes[key]);
                    }
                }

                // Using UniqueID as the name makes the read-only field post under the same key as
                // the enabled TextBox, so Text survives postback.
                string name = this.UniqueID;
                if (name != null)
                    writer.AddAttribute(HtmlTextWriterAttribute.Name, name);

                writer.AddAttribute("isDisabled", "true");
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
                writer.AddAttribute("style", this.Style.Value);
                // The width style is added only when Width is set, because an empty Unit converts
                // to an empty string.
                if (!string.IsNullOrEmpty(System.Convert.ToString(this.Width)))
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, this.Width.ToString());
                writer.AddStyleAttribute("border", "none");

                writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
                // These date classes are replaced by fixed widths and are not written as a class.
                // For example, kpms-textbox-date renders width 70px and no class attribute.
                if (string.Compare(this.CssClass, "kpms-textbox-date", true) == 0 || string.Compare(this.CssClass, "kpms-textbox-comparedate", true) == 0)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "70px");
                }
                else if (string.Compare(this.CssClass, "kpms-textbox-wholedate", true) == 0)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "120px");
                }
                else if (string.Compare(this.CssClass, "kpms-textbox-yeardate", true) == 0)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "40px");
                }
                else if (string.Compare(this.CssClass, "kpms-textbox-yearmonthdate", true) == 0)
                {
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "70px");
                }
                else
                {
                    writer.AddAttribute("class", this.CssClass);
                }


                if (TextMode == TextBoxMode.MultiLine)
                {
                    // The textarea takes its height from Rows and its content from the encoded
                    // Text.
                    writer.AddAttribute("rows", this.Rows.ToString());
                    writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
                    writer.WriteEncodedText(this.Text);
                    writer.RenderEndTag();
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, this.Text);
                    writer.RenderBeginTag(HtmlTextWriterTag.Input);
                    writer.RenderEndTag();
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (this.DataType != RegexType.None)
            {
                // The pattern and message text come from RegexHelper for the chosen DataType.
                this.Attributes.Add("regex", RegexHelper.BuildRegexExp(this.DataType));
                this.Attributes.Add("errmsg", RegexHelper.BuildRegexMsg(this.DataType));
            }

            if (this.TextMode == TextBoxMode.MultiLine && this.MaxLength > 0)
            {
                // MaxLength is carried as a maxtext attribute only in multi-line mode and only
                // when positive.
                this.Attributes.Add("maxtext", this.MaxLength.ToString());
            }

            base.OnPreRender(e);
        }

        private void RegistValidScript()
        {

        }
    }
}
