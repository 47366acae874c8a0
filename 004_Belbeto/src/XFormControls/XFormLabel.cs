/*
 * Produces a borderless XFormTextBox, not an XFormLabel instance, tagged with xformtype
 * "XFormLabel", so it renders as a text input. With a node it takes its ID, tooltip and metadata
 * from the node. Outside design mode the value element also becomes its text. The shown text
 * therefore comes from the form definition, and fieldValue is not read.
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
            XFormTextBox box2 = new XFormTextBox();
            box2.BorderStyle = BorderStyle.None;
            box2.Attributes["xformtype"] = "XFormLabel";
            if (node == null)
            {
                if (formType == XFormType.FormDesign)
                {
                    box2.CssClass = "cfd_lable";
                }
                else
                {
                    box2.CssClass = "XForm-lable" ;
                }
            }
            else
            {
                box2.ID = node.SelectSingleNode("id").InnerXml;
                // The value element must exist whenever a node is given, because it is read here
                // without a null check.
                box2.ToolTip = node.SelectSingleNode("value").InnerXml;
                XFormControlFactory.CreateWebAttribute(box2, "tableid", node);
                XFormControlFactory.CreateWebAttribute(box2, "tablename", node);
                XFormControlFactory.CreateWebAttribute(box2, "field", node);
                XFormControlFactory.CreateWebAttribute(box2, "row", node);
                XFormControlFactory.CreateWebAttribute(box2, "col", node);
                XFormControlFactory.CreateWebAttribute(box2, "controltype", node);
                XFormControlFactory.CreateWebAttribute(box2, "value", node);
                // This replaces any controltype copied from the node just above, so the result is
                // always "XForm".
                box2.Attributes["controltype"] = "XForm";
                if (formType == XFormType.FormDesign)
                {
                    box2.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormLabel');");
                }
                else
                {
                    box2.Text = node.SelectSingleNode("value").InnerXml;
                }
            }
            return box2;
        }
    }
}
