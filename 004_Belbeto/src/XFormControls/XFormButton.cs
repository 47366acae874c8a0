/*
 * Builds a Button from an XML control node. The id element becomes the control ID, the value
 * element becomes its caption, and layout and binding elements are copied as HTML attributes. The
 * only difference between form-design mode and any other mode is the CSS class.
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
            XFormButton button2 = new XFormButton();
            // The node must be non-null and must contain id and value elements, because both are
            // read here without a check.
            button2.ID = node.SelectSingleNode("id").InnerXml;
            button2.Text = node.SelectSingleNode("value").InnerXml;
            XFormControlFactory.CreateWebAttribute(button2, "tableid", node);
            XFormControlFactory.CreateWebAttribute(button2, "tablename", node);
            XFormControlFactory.CreateWebAttribute(button2, "field", node);
            XFormControlFactory.CreateWebAttribute(button2, "xformtype", node);
            XFormControlFactory.CreateWebAttribute(button2, "controltype", node);
            XFormControlFactory.CreateWebAttribute(button2, "row", node);
            XFormControlFactory.CreateWebAttribute(button2, "col", node);
            if (formType == XFormType.FormDesign)
            {
                button2.CssClass = "cfd_selectbutton";
            }
            else
            {
                button2.CssClass = "XForm-buttonfree";
            }
            return button2;
        }
    }
}
