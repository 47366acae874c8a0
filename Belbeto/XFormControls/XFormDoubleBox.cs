/*
 * Builds a text box for decimal numbers tagged XFormDoubleBox. At run time it shows the field
 * value as text and hooks the client DoubleBox keydown handler. In design mode it carries the
 * configured value as an attribute and hooks ControlAttribute on mouse down.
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
            XFormDoubleBox box = new XFormDoubleBox();
            box.Attributes["xformtype"] = "XFormDoubleBox";
            // Without a node only the CSS class is chosen; there is no ID and no value.
            if (node == null)
            {
                if (formType == XFormType.FormDesign)
                {
                    box.CssClass = "cfd_textbox";
                }
                else
                {
                    box.CssClass = "kpms-textbox";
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
                    box.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormDoubleBox');");
                    XFormControlFactory.CreateWebAttribute(box, "value", node);
                }
                else
                {
                    box.CssClass = "kpms-textbox";
                    // DBNull and null both show as empty, and other values keep their ToString
                    // text; for a double that uses the current culture's decimal separator.
                    box.Text = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
                    // Returning false from an onkeydown handler cancels the key in the browser, so
                    // DoubleBox's result decides whether the keystroke is accepted.
                    box.Attributes.Add("onkeydown", "return DoubleBox(event);");
                    // The value element must exist at run time, since it supplies the tooltip.
                    box.ToolTip = node.SelectSingleNode("value").InnerXml;
                }
            }
            return box;
        }
    }
}
