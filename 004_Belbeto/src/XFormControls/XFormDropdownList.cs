/*
 * Creates a dropdown from an XML node and copies its metadata and binding attributes. In design
 * mode it adds the designer mousedown hook and the value attribute; otherwise the value element
 * becomes the tooltip. When bindtable, bindname and bindvalue are all non-empty, it fills the
 * items from the database and selects the stored value.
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
            XFormDropdownList list2 = new XFormDropdownList();
            list2.ID = node.SelectSingleNode("id").InnerXml;
            XFormControlFactory.CreateWebAttribute(list2, "tableid", node);
            XFormControlFactory.CreateWebAttribute(list2, "tablename", node);
            XFormControlFactory.CreateWebAttribute(list2, "field", node);
            XFormControlFactory.CreateWebAttribute(list2, "xformtype", node);
            XFormControlFactory.CreateWebAttribute(list2, "row", node);
            XFormControlFactory.CreateWebAttribute(list2, "col", node);
            XFormControlFactory.CreateWebAttribute(list2, "controltype", node);
            XFormControlFactory.CreateWebAttribute(list2, "bindtable", node);
            XFormControlFactory.CreateWebAttribute(list2, "bindname", node);
            XFormControlFactory.CreateWebAttribute(list2, "bindvalue", node);
            XFormControlFactory.CreateWebAttribute(list2, "condition", node);
            if (formType == XFormType.FormDesign)
            {
                list2.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormDropdownList');");
                XFormControlFactory.CreateWebAttribute(list2, "value", node);
            }
            else
            {
                // Unlike the bind elements read below, value is checked for null, so its absence
                // only leaves the tooltip unset.
                if (node.SelectSingleNode("value") != null)
                    list2.ToolTip = node.SelectSingleNode("value").InnerXml;
            }
            if (node.SelectSingleNode("bindtable").InnerXml != string.Empty && node.SelectSingleNode("bindname").InnerXml != string.Empty && node.SelectSingleNode("bindvalue").InnerXml != string.Empty)
            {
                CommonDataAccess.FillDropDownList(list2, node.SelectSingleNode("bindtable").InnerXml, node.SelectSingleNode("bindname").InnerXml, node.SelectSingleNode("bindvalue").InnerXml, node.SelectSingleNode("condition").InnerXml);
                // Null or DBNull select "", which matches the empty-valued prompt item that
                // FillDropDownList inserts first. Setting a value that no item holds makes
                // SelectedValue throw.
                list2.SelectedValue = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null) ? "" : fieldValue.ToString();
            }
            return list2;
        }
    }
}
