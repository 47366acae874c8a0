/*
 * Builds a drop-down list whose items are loaded from a data table named in the node, then
 * preselects the field value in both modes. The node needs id, bindtable, bindname and bindvalue
 * elements, and also condition when all three binding names are non-empty.
 */
namespace Belbeto.XFormControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;
    using Belbeto;

    public class XFormDropdownList : DropDownList
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormDropdownList list = new XFormDropdownList();
            list.ID = node.SelectSingleNode("id").InnerXml;
            XFormControlFactory.CreateWebAttribute(list, "tableid", node);
            XFormControlFactory.CreateWebAttribute(list, "tablename", node);
            XFormControlFactory.CreateWebAttribute(list, "field", node);
            XFormControlFactory.CreateWebAttribute(list, "xformtype", node);
            XFormControlFactory.CreateWebAttribute(list, "row", node);
            XFormControlFactory.CreateWebAttribute(list, "col", node);
            XFormControlFactory.CreateWebAttribute(list, "controltype", node);
            XFormControlFactory.CreateWebAttribute(list, "bindtable", node);
            XFormControlFactory.CreateWebAttribute(list, "bindname", node);
            XFormControlFactory.CreateWebAttribute(list, "bindvalue", node);
            XFormControlFactory.CreateWebAttribute(list, "condition", node);
            // In design mode a mouse press calls ControlAttribute, and the configured value
            // travels as an attribute.
            if (formType == XFormType.FormDesign)
            {
                list.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormDropdownList');");
                XFormControlFactory.CreateWebAttribute(list, "value", node);
            }
            else
            {
                // At run time a missing value element is tolerated and simply leaves no tooltip.
                if (node.SelectSingleNode("value") != null)
                    list.ToolTip = node.SelectSingleNode("value").InnerXml;
            }
            // Loading and preselection happen only when all three binding names are non-empty; an
            // unbound list has no items and nothing selected.
            if (node.SelectSingleNode("bindtable").InnerXml != string.Empty && node.SelectSingleNode("bindname").InnerXml != string.Empty && node.SelectSingleNode("bindvalue").InnerXml != string.Empty)
            {
                CommonDataAccess.FillDropDownList(list, node.SelectSingleNode("bindtable").InnerXml, node.SelectSingleNode("bindname").InnerXml, node.SelectSingleNode("bindvalue").InnerXml, node.SelectSingleNode("condition").InnerXml);
                // Selection is set after loading so that the value is matched against the loaded
                // items; DBNull and null become an empty string.
                list.SelectedValue = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
            }
            return list;
        }
    }
}
