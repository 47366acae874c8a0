/*
 * Produces the label kind as a borderless XFormTextBox tagged xformtype XFormLabel, so the
 * returned object is a text box and not an XFormLabel. Its text comes from the node's value
 * element rather than from fieldValue.
 */
namespace Belbeto.XFormControls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;

    internal class XFormLabel : Label
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormTextBox box = new XFormTextBox();
            box.BorderStyle = BorderStyle.None;
            box.Attributes["xformtype"] = "XFormLabel";
            if (node == null)
            {
                if (formType == XFormType.FormDesign)
                {
                    box.CssClass = "cfd_lable";
                }
                else
                {
                    box.CssClass = "XForm-lable" ;
                }
            }
            else
            {
                // The id and value elements must exist, because both are read directly before
                // anything else is copied.
                box.ID = node.SelectSingleNode("id").InnerXml;
                box.ToolTip = node.SelectSingleNode("value").InnerXml;
                XFormControlFactory.CreateWebAttribute(box, "tableid", node);
                XFormControlFactory.CreateWebAttribute(box, "tablename", node);
                XFormControlFactory.CreateWebAttribute(box, "field", node);
                XFormControlFactory.CreateWebAttribute(box, "row", node);
                XFormControlFactory.CreateWebAttribute(box, "col", node);
                XFormControlFactory.CreateWebAttribute(box, "controltype", node);
                XFormControlFactory.CreateWebAttribute(box, "value", node);
                // This overwrites the controltype copied from the node two lines earlier, so the
                // final value is XForm.
                box.Attributes["controltype"] = "XForm";
                if (formType == XFormType.FormDesign)
                {
                    box.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormLabel');");
                }
                else
                {
                    // At run time the text is the configured value; in design mode the text stays
                    // empty, and the value appears only as attribute and tooltip.
                    box.Text = node.SelectSingleNode("value").InnerXml;
                }
            }
            return box;
        }
    }
}
