/*
 * Builds a plain text box tagged XFormTextBox and copies layout attributes from the node. At run
 * time its text is the field value and its tooltip is the configured value. In design mode the
 * value travels as an attribute, and a mouse press calls ControlAttribute.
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
            XFormTextBox box = new XFormTextBox();
            box.Attributes["xformtype"] = "XFormTextBox";
            // Without a node only the CSS class is chosen; there is no ID and no value.
            if (node == null)
            {
                if (formType == XFormType.FormDesign)
                {
                    box.CssClass = "cfd_textbox";
                }
                else
                {
                    box.CssClass = "XForm-textbox";
                }
            }
            else
            {
                box.ID = node.SelectSingleNode("id").InnerXml;
                XFormControlFactory.CreateWebAttribute(box, "tableid", node);
                XFormControlFactory.CreateWebAttribute(box, "tablename", node);
                XFormControlFactory.CreateWebAttribute(box, "field", node);
                XFormControlFactory.CreateWebAttribute(box, "row", node);
                XFormControlFactory.CreateWebAttribute(box, "col", node);
                XFormControlFactory.CreateWebAttribute(box, "controltype", node);
                // This overwrites the controltype just copied from the node, so the final value is
                // XForm.
                box.Attributes["controltype"] = "XForm";
                if (formType == XFormType.FormDesign)
                {
                    box.CssClass = "cfd_textbox";
                    box.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormTextBox');");
                    XFormControlFactory.CreateWebAttribute(box, "value", node);
                }
                else
                {
                    box.CssClass = "XForm-textbox";
                    // DBNull and null both show as empty; any other value is shown through its
                    // ToString text.
                    box.Text = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
                    // A missing value element is tolerated and simply leaves no tooltip.
                    if (node.SelectSingleNode("value") != null)
                        box.ToolTip = node.SelectSingleNode("value").InnerXml;
                }
            }
            return box;
        }
    }
}
