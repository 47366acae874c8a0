/*
 * Creates a text box for decimal numbers. Without a node it only picks a CSS class by mode. With a
 * node it copies metadata attributes. In design mode it adds the designer mousedown hook and the
 * value attribute. In other modes it shows the stored value, takes the value element as tooltip
 * and wires the client-side DoubleBox keydown handler.
 */
namespace Belbeto.XFormControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;

    public class XFormDoubleBox : TextBox
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormDoubleBox box2 = new XFormDoubleBox();
            box2.Attributes["xformtype"] = "XFormDoubleBox";
            if (node == null)
            {
                if (formType == XFormType.FormDesign)
                {
                    box2.CssClass = "cfd_textbox";
                }
                else
                {
                    box2.CssClass = "kpms-textbox";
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
                // Fixed to "XForm" no matter what the node holds.
                box2.Attributes["controltype"] = "XForm";
                if (formType == XFormType.FormDesign)
                {
                    box2.CssClass = "cfd_textbox";
                    box2.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormDoubleBox');");
                    XFormControlFactory.CreateWebAttribute(box2, "value", node);
                }
                else
                {
                    box2.CssClass = "kpms-textbox";
                    // Both DBNull and null show as empty text. Other values use ToString, so a
                    // double's text follows the server's current culture.
                    box2.Text = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
                    box2.Attributes.Add("onkeydown", "return DoubleBox(event);");
                    // The value element must exist here, because its InnerXml is read without a
                    // null check.
                    box2.ToolTip = node.SelectSingleNode("value").InnerXml;
                }
            }
            return box2;
        }
    }
}
