/*
 * Creates a plain text box. Without a node it only gets a CSS class chosen by mode. With a node it
 * copies ID and metadata attributes. In design mode it adds the designer mousedown hook and the
 * value attribute. Otherwise it shows the stored field value, with null or DBNull as empty, and
 * uses the value element as its tooltip when that element exists.
 */
namespace Belbeto.XFormControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;

    public class XFormTextBox : TextBox
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormTextBox box2 = new XFormTextBox();
            box2.Attributes["xformtype"] = "XFormTextBox";
            if (node == null)
            {
                if (formType == XFormType.FormDesign)
                {
                    box2.CssClass = "cfd_textbox";
                }
                else
                {
                    box2.CssClass = "XForm-textbox";
                }
            }
            else
            {
                box2.ID = node.SelectSingleNode("id").InnerXml;
                XFormControlFactory.CreateWebAttribute(box2, "tableid", node);
                XFormControlFactory.CreateWebAttribute(box2, "tablename", node);
                XFormControlFactory.CreateWebAttribute(box2, "field", node);
                XFormControlFactory.CreateWebAttribute(box2, "row", node);
                XFormControlFactory.CreateWebAttribute(box2, "col", node);
                XFormControlFactory.CreateWebAttribute(box2, "controltype", node);
                // This replaces the controltype copied from the node on the line above, so the
                // attribute is always "XForm".
                box2.Attributes["controltype"] = "XForm";
                if (formType == XFormType.FormDesign)
                {
                    box2.CssClass = "cfd_textbox";
                    box2.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormTextBox');");
                    XFormControlFactory.CreateWebAttribute(box2, "value", node);
                }
                else
                {
                    box2.CssClass = "XForm-textbox";
                    box2.Text = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
                    // Value is checked for null here, so a missing value element only leaves the
                    // tooltip unset.
                    if (node.SelectSingleNode("value") != null)
                        box2.ToolTip = node.SelectSingleNode("value").InnerXml;
                }
            }
            return box2;
        }
    }
}
