/*
 * Builds an HTML layout table from a form node and fills it with a grid of empty cells whose size
 * comes from the node's row and col elements. Each cell gets an ID derived from the table's ID.
 * Design mode adds client click and context-menu handlers.
 */
namespace Belbeto.XFormControls
{
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Xml;

    public class XFormTable : HtmlTable
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormTable table = new XFormTable();
            table.ID = node.SelectSingleNode("id").InnerXml;
            // The border element must exist and hold integer text, or int.Parse throws.
            table.Border = int.Parse(node.SelectSingleNode("border").InnerXml);
            table.Attributes["xformtype"] = "XFormTable";
            table.Attributes["controltype"] = "XForm";
            XFormControlFactory.CreateHtmlAttribute(table, "tableid", node);
            XFormControlFactory.CreateHtmlAttribute(table, "row", node);
            XFormControlFactory.CreateHtmlAttribute(table, "col", node);
            XFormControlFactory.CreateHtmlAttribute(table, "controltype", node);
            XFormControlFactory.CreateHtmlAttribute(table, "trpos", node);
            XFormControlFactory.CreateHtmlAttribute(table, "tdpos", node);
            // In design mode a click calls SetPosition and a right-click calls showContextMenu on
            // the client.
            if (formType == XFormType.FormDesign)
            {
                table.Attributes["class"] = "cfd_newtablenewtable";
                table.Attributes.Add("onclick", "SetPosition(event);");
                table.Attributes.Add("oncontextmenu", "showContextMenu();");
            }
            else
            {
                table.Attributes["class"] = "XForm-table";
            }
            // Cells are numbered row by row starting at 1. A table with ID "t", 2 rows and 3
            // columns gets t_td1 to t_td3 in the first row and t_td4 to t_td6 in the second.
            int num = 1;
            // The row and col attributes must have been copied from the node as integers; if
            // either is missing, int.Parse throws. Both bounds are parsed again on every loop
            // check.
            for (int i = 0; i < int.Parse(table.Attributes["row"]); i++)
            {
                HtmlTableRow row = new HtmlTableRow();
                for (int j = 0; j < int.Parse(table.Attributes["col"]); j++)
                {
                    HtmlTableCell cell = new HtmlTableCell();
                    cell.ID = table.ID + "_td" + num;
                    num++;
                    row.Cells.Add(cell);
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
