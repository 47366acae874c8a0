/*
 * Builds a radio button list from one XML field definition node. It copies the node's child values
 * onto the control as web attributes, then fills the items from a bound table when all three
 * binding values are given and selects the stored field value. Last, it sets the layout from the
 * repeat columns, direction and alignment children. The node must carry every child read here,
 * because SelectSingleNode returns null for a missing one.
 */
namespace Belbeto.XFormControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;
    using Belbeto;

    internal class XFormRadioButtonList : RadioButtonList
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormRadioButtonList list = new XFormRadioButtonList();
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
            XFormControlFactory.CreateWebAttribute(list, "repeatcolumns", node);
            XFormControlFactory.CreateWebAttribute(list, "repeatdirection", node);
            XFormControlFactory.CreateWebAttribute(list, "textalign", node);
            // Only in form design mode does a mousedown call the client script ControlAttribute
            // with this control's kind.
            if (formType == XFormType.FormDesign)
            {
                list.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormRadioButtonList');");
            }
            // bindtable, bindname and bindvalue must all be non-empty; otherwise the list gets no
            // items and no value is selected.
            if (node.SelectSingleNode("bindtable").InnerXml != string.Empty && node.SelectSingleNode("bindname").InnerXml != string.Empty && node.SelectSingleNode("bindvalue").InnerXml != string.Empty)
            {
                CommonDataAccess.FillRadioButtonList(list, node.SelectSingleNode("bindtable").InnerXml, node.SelectSingleNode("bindname").InnerXml, node.SelectSingleNode("bindvalue").InnerXml, node.SelectSingleNode("condition").InnerXml);
                // Both DBNull and null become an empty string, so neither selects an item.
                list.SelectedValue = (fieldValue == System.DBNull.Value) ? string.Empty : (fieldValue == null) ? string.Empty : fieldValue.ToString();
            }
            // An empty value gives 2 columns; any other text goes through int.Parse, so text that
            // is not a number throws FormatException.
            list.RepeatColumns = (node.SelectSingleNode("repeatcolumns").InnerXml == string.Empty) ? 2 : int.Parse(node.SelectSingleNode("repeatcolumns").InnerXml);
            // Only the exact text "Horizontal" gives horizontal; empty or any other value gives
            // vertical.
            list.RepeatDirection = (node.SelectSingleNode("repeatdirection").InnerXml == "Horizontal") ? RepeatDirection.Horizontal : RepeatDirection.Vertical;
            // Only "Left" puts the text on the left; anything else gives Right.
            list.TextAlign = (node.SelectSingleNode("textalign").InnerXml == "Left") ? TextAlign.Left : TextAlign.Right;
            return list;
        }
    }
}
