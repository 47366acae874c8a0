/*
 * Builds a button that represents a data-set binding in the form and carries table-related
 * attributes from the node. In design mode it is styled and clickable; at run time it is hidden by
 * an inline style.
 */
namespace Belbeto.XFormControls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;
    using Belbeto;

    public class XFormDataSet : System.Web.UI.WebControls.Button
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormDataSet set = new XFormDataSet();
            set.ID = node.SelectSingleNode("id").InnerXml;
            XFormControlFactory.CreateWebAttribute(set, "tableid", node);
            XFormControlFactory.CreateWebAttribute(set, "selectTable", node);
            XFormControlFactory.CreateWebAttribute(set, "controltype", node);
            XFormControlFactory.CreateWebAttribute(set, "row", node);
            XFormControlFactory.CreateWebAttribute(set, "col", node);
            XFormControlFactory.CreateWebAttribute(set, "xformtype", node);
            XFormControlFactory.CreateWebAttribute(set, "ismaintable", node);
            XFormControlFactory.CreateWebAttribute(set, "contracttable", node);
            // In design mode a mouse press calls the client ControlAttribute function with this
            // control kind.
            if (formType == XFormType.FormDesign)
            {
                set.CssClass = "cfd_databutton";
                set.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormDataSet');");
            }
            else
            {
                // At run time the button is still emitted but with display:none, so its copied
                // attributes remain in the page markup.
                set.Attributes["Style"] = "display:none";
            }
            return set;
        }
    }
}
