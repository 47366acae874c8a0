/*
 * Builds a text box for whole numbers tagged XFormIntBox. At run time it shows the field value as
 * text and hooks the client IntBox keydown handler. In design mode it carries the configured value
 * as an attribute and hooks ControlAttribute on mouse down.
 */
namespace Belbeto.XFormControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;

    public class XFormIntBox : TextBox
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormIntBox box = new XFormIntBox();
            box.Attributes["xformtype"] = "XFormIntBox";			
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
                // controltype is fixed to XForm here and is not copied from the node.
                box.Attributes["controltype"] = "XForm";
                if (formType == XFormType.FormDesign)
                {
                    box.CssClass = "cfd_textbox";
                    box.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormIntBox');");
                    XFormControlFactory.CreateWebAttribute(box, "value", node);
                }
                else
                {
                    box.CssClass = "XForm-textbox";
                    // DBNull and null both show as empty; any other value is shown through
                    // ToString without numeric checking on the server.
                    box.Text = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
                    box.ToolTip = node.SelectSingleNode("value").InnerXml;
                    // Returning false from an onkeydown handler cancels the key in the browser, so
                    // IntBox's result decides whether the keystroke is accepted.
                    box.Attributes.Add("onkeydown", "return IntBox(event);");
                }
            }
            return box;
        }
    }
}
