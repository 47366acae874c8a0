/*
 * Builds a server-side button from a form node. Its ID and caption come from the node's id and
 * value elements, and the layout and binding attributes are copied from the node. Design mode and
 * run mode differ only in CSS class.
 */
namespace Belbeto.XFormControls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;

    public class XFormButton : Button
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormButton button = new XFormButton();
            // The id and value elements must be present in the node, while every attribute copied
            // after them is optional.
            button.ID = node.SelectSingleNode("id").InnerXml;
            button.Text = node.SelectSingleNode("value").InnerXml;
            XFormControlFactory.CreateWebAttribute(button, "tableid", node);
            XFormControlFactory.CreateWebAttribute(button, "tablename", node);
            XFormControlFactory.CreateWebAttribute(button, "field", node);
            XFormControlFactory.CreateWebAttribute(button, "xformtype", node);
            XFormControlFactory.CreateWebAttribute(button, "controltype", node);
            XFormControlFactory.CreateWebAttribute(button, "row", node);
            XFormControlFactory.CreateWebAttribute(button, "col", node);
            if (formType == XFormType.FormDesign)
            {
                button.CssClass = "cfd_selectbutton";
            }
            else
            {
                button.CssClass = "XForm-buttonfree";
            }
            return button;
        }
    }
}
