/*
 * Builds a hidden input tagged XFormHidden with controltype XForm. It is an HtmlControl, so node
 * elements are copied with CreateHtmlAttribute rather than CreateWebAttribute.
 */
namespace Belbeto.XFormControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Xml;

    public class XFormHidden : HtmlInputHidden
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormHidden hidden = new XFormHidden();
            hidden.Attributes["xformtype"] = "XFormHidden";
            hidden.Attributes["controltype"] = "XForm";
            // With no node, the tagged input is returned without an ID or value.
            if (node == null)
                return hidden;

            hidden.ID = node.SelectSingleNode("id").InnerXml;
            XFormControlFactory.CreateHtmlAttribute(hidden, "tableid", node);
            XFormControlFactory.CreateHtmlAttribute(hidden, "tablename", node);
            XFormControlFactory.CreateHtmlAttribute(hidden, "field", node);
            XFormControlFactory.CreateHtmlAttribute(hidden, "row", node);
            XFormControlFactory.CreateHtmlAttribute(hidden, "col", node);

            // The field value is written only outside design mode; DBNull and null become an empty
            // string.
            if (formType != XFormType.FormDesign)
            {
                hidden.Value = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
            }
            return hidden;
        }
    }
}
