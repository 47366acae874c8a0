/*
 * Builds a radio-button list from an XML node and copies its binding and layout elements to
 * attributes. Only when bindtable, bindname and bindvalue are all non-empty does it load items
 * through CommonDataAccess.FillRadioButtonList and select the stored value. Layout properties are
 * set last from repeatcolumns, repeatdirection and textalign. In design mode it also gets the
 * designer mousedown hook.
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
            XFormRadioButtonList list2 = new XFormRadioButtonList();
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
            XFormControlFactory.CreateWebAttribute(list2, "repeatcolumns", node);
            XFormControlFactory.CreateWebAttribute(list2, "repeatdirection", node);
            XFormControlFactory.CreateWebAttribute(list2, "textalign", node);
            if (formType == XFormType.FormDesign)
            {
                list2.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormRadioButtonList');");
            }
            // The bindtable, bindname, bindvalue and condition elements must all exist, because
            // their InnerXml is read without a null check.
            if (node.SelectSingleNode("bindtable").InnerXml != string.Empty && node.SelectSingleNode("bindname").InnerXml != string.Empty && node.SelectSingleNode("bindvalue").InnerXml != string.Empty)
            {
                CommonDataAccess.FillRadioButtonList(list2, node.SelectSingleNode("bindtable").InnerXml, node.SelectSingleNode("bindname").InnerXml, node.SelectSingleNode("bindvalue").InnerXml, node.SelectSingleNode("condition").InnerXml);
                // Only one value can be selected, so the stored value is used whole and is not
                // split on semicolons. Null or DBNull become an empty string before selection.
                list2.SelectedValue = (fieldValue == System.DBNull.Value) ? string.Empty : (fieldValue == null) ? string.Empty : fieldValue.ToString();
            }
            // An empty repeatcolumns gives 2 columns; other text must parse as an int. Only
            // "Horizontal" and "Left" pick Horizontal and Left; anything else gives Vertical and
            // Right.
            list2.RepeatColumns = (node.SelectSingleNode("repeatcolumns").InnerXml == string.Empty) ? 2 : int.Parse(node.SelectSingleNode("repeatcolumns").InnerXml);
            list2.RepeatDirection = (node.SelectSingleNode("repeatdirection").InnerXml == "Horizontal") ? RepeatDirection.Horizontal : RepeatDirection.Vertical;
            list2.TextAlign = (node.SelectSingleNode("textalign").InnerXml == "Left") ? TextAlign.Left : TextAlign.Right;
            return list2;
        }
    }
}
