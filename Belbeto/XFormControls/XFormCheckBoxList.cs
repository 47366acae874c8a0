/*
 * Builds a check box list whose items are loaded from a data table named in the node. The items
 * checked are those whose values appear in a semicolon-separated field value. Binding, selection
 * and layout all come from child elements of the node, and several of these are read directly, so
 * they must exist.
 */
namespace Belbeto.XFormControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;
    using Belbeto;

    internal class XFormCheckBoxList : CheckBoxListEx
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormCheckBoxList list = new XFormCheckBoxList();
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
            if (formType == XFormType.FormDesign)
            {
                // In design mode, a mouse press on the list calls the client ControlAttribute
                // function with this control kind.
                list.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormCheckBoxList');");
            }
            // Items are loaded only when bindtable, bindname and bindvalue are all non-empty;
            // otherwise the list stays empty and fieldValue has no effect.
            if (node.SelectSingleNode("bindtable").InnerXml != string.Empty && node.SelectSingleNode("bindname").InnerXml != string.Empty && node.SelectSingleNode("bindvalue").InnerXml != string.Empty)
            {
                CommonDataAccess.FillCheckBoxList(list, node.SelectSingleNode("bindtable").InnerXml, node.SelectSingleNode("bindname").InnerXml, node.SelectSingleNode("bindvalue").InnerXml, node.SelectSingleNode("condition").InnerXml);
                //比较后台返回的字段值与该名称控件的值是否一样，一样则选中
                if (fieldValue != System.DBNull.Value && fieldValue != null)
                {
                    // For example, "2;5" splits into "2" and "5" and checks the items whose Value
                    // is 2 or 5. Parts that match no item are skipped. Checking only adds, so no
                    // item is unchecked here.
                    string strFillValue = fieldValue.ToString();
                    string[] arrFill = strFillValue.Split(';');
                    foreach (string r in arrFill)
                    {
                        foreach (ListItem li in list.Items)
                        {
                            if (r == li.Value)
                            {
                                li.Selected = true;
                            }
                        }
                    }
                }

            }
            // An empty repeatcolumns gives two columns; any other text must parse as an integer or
            // int.Parse throws.
            list.RepeatColumns = (node.SelectSingleNode("repeatcolumns").InnerXml == string.Empty) ? 2 : int.Parse(node.SelectSingleNode("repeatcolumns").InnerXml);
            // Only the exact strings "Horizontal" and "Left" select those options; anything else,
            // empty included, yields Vertical and Right.
            list.RepeatDirection = (node.SelectSingleNode("repeatdirection").InnerXml == "Horizontal") ? RepeatDirection.Horizontal : RepeatDirection.Vertical;
            list.TextAlign = (node.SelectSingleNode("textalign").InnerXml == "Left") ? TextAlign.Left : TextAlign.Right;
            return list;
        }
    }
}
