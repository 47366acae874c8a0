/*
 * Creates a hidden input tagged with fixed xformtype and controltype attributes. A null node
 * returns it bare. Otherwise it takes its ID and metadata from the node and, outside design mode,
 * holds the stored field value, with null or DBNull as empty.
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
            XFormHidden hidden2 = new XFormHidden();
            hidden2.Attributes["xformtype"] = "XFormHidden";
            hidden2.Attributes["controltype"] = "XForm";
            // Both fixed attributes are set before this return, so even a bare control carries
            // them.
            if (node == null)
                return hidden2;

            hidden2.ID = node.SelectSingleNode("id").InnerXml;
            XFormControlFactory.CreateHtmlAttribute(hidden2, "tableid", node);
            XFormControlFactory.CreateHtmlAttribute(hidden2, "tablename", node);
            XFormControlFactory.CreateHtmlAttribute(hidden2, "field", node);
            XFormControlFactory.CreateHtmlAttribute(hidden2, "row", node);
            XFormControlFactory.CreateHtmlAttribute(hidden2, "col", node);

            if (formType != XFormType.FormDesign)
            {
                hidden2.Value = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
            }
            return hidden2;
        }
    }
}
