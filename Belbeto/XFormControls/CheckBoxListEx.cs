/*
 * Renders each check box list item as a bare checkbox input followed by a label, in place of the
 * base rendering, by implementing IRepeatInfoUser.RenderItem explicitly; the repeat layout calls
 * it once per item index.
 */
namespace Belbeto.XFormControls
{
    using System.Globalization;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Belbeto;

    public class CheckBoxListEx : CheckBoxList, IRepeatInfoUser
    {
        void IRepeatInfoUser.RenderItem(ListItemType itemType, int repeatIndex, RepeatInfo repeatInfo, HtmlTextWriter writer)
        {
            // The id joins UniqueID with ClientIDSeparator, and the name below joins it with
            // IdSeparator, so item 1 of "dclCategory_checkList" posts as "dclCategory_checkList$1"
            // under the id "dclCategory_checkList_1".
            string clientId = this.UniqueID + this.ClientIDSeparator + repeatIndex.ToString(NumberFormatInfo.InvariantInfo);
            writer.WriteBeginTag("input");
            writer.WriteAttribute("type", "checkbox");
            writer.WriteAttribute("name", this.UniqueID + this.IdSeparator + repeatIndex.ToString(NumberFormatInfo.InvariantInfo));
            writer.WriteAttribute("id", clientId);
            writer.WriteAttribute("value", this.Items[repeatIndex].Value);
            
            if (this.Items[repeatIndex].Selected)
            {
                writer.WriteAttribute("checked", "checked");
            }
            AttributeCollection attributes = this.Items[repeatIndex].Attributes;
            // The item's own attributes go onto the input after the fixed ones.
            foreach (string key in attributes.Keys)
            {
                writer.WriteAttribute(key, attributes[key]);
            }
            writer.Write("/>");
            // The label's for points at the id so that clicking the text toggles the box.
            writer.Write("<label for='" + clientId + "'>");
            writer.Write(this.Items[repeatIndex].Text);
            writer.Write("</label>");
        }
    }
}
