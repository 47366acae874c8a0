/*
 * Drop-down list that renders normally when enabled. When disabled, it renders a borderless
 * read-only text box showing the selected item's text, plus a hidden input that carries the
 * selected value under the control's ClientID. Custom attributes other than type and req are
 * copied onto both inputs.
 */
using System;
using System.Web.UI.WebControls;
using Belbeto.Portal.UI.Controls;
using System.Web.UI;

namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:LightDropDownList runat=server></{0}:LightDropDownList>")]
    public class LightDropDownList : DropDownList
    {
        /// <summary>
        /// 重写绘制控件方法,OnRender=>RenderContents(HtmlTextWriter)=>Render(HtmlTextWriter)
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (this.Enabled)
                base.Render(writer);
            else
            {
                // The text box gets a value only when a non-empty value is selected.
                if (this.SelectedItem != null && !string.IsNullOrEmpty(this.SelectedValue))
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, this.SelectedItem.Text);
                writer.AddAttribute("isDisabled", "true");
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
                // Unit.Empty converts to an empty string, so with no Width the box is sized to the
                // text instead; e.g. selected text Open gives size 7.
                if (!string.IsNullOrEmpty(Convert.ToString(this.Width)))
                    writer.AddStyleAttribute(HtmlTextWriterStyle.Width, this.Width.ToString());
                else
                {
                    if (this.SelectedItem != null && !string.IsNullOrEmpty(this.SelectedItem.Text))
                        writer.AddAttribute(HtmlTextWriterAttribute.Size, (this.SelectedItem.Text.Length + 3).ToString());
                }
                // HtmlTextWriter clears pending attributes when it renders a tag, so this copy is
                // repeated for the hidden input below.
                foreach (string key in this.Attributes.Keys)
                {
                    if (string.Compare(key, "type", true) != 0 && string.Compare(key, "req", true) != 0)
                    {
                        writer.AddAttribute(key, this.Attributes[key]);
                    }
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "kpms-textboxddl");
                writer.AddStyleAttribute("border", "none");
                writer.RenderBeginTag("input");
                writer.RenderEndTag();
                foreach (string key in this.Attributes.Keys)
                {
                    if (string.Compare(key, "type", true) != 0 && string.Compare(key, "req", true) != 0)
                    {
                        writer.AddAttribute(key, this.Attributes[key]);
                    }
                }
                // Only the hidden input carries the ClientID, so scripts that look the control up
                // by ID read the selected value.
                writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
                if (this.SelectedItem != null)
                    writer.AddAttribute(HtmlTextWriterAttribute.Value,this.SelectedValue);
                else
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, string.Empty);  
                writer.RenderBeginTag("input");
                writer.RenderEndTag();
            }
        }
    }
}
