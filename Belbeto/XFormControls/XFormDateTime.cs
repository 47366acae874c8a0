/*
 * Builds a date text box tagged xformtype XFormDateTime. At run time its text is the field value
 * reformatted as yyyy-MM-dd, or today's date when bindtime is "now" and no value is given. Without
 * a node it returns an unnamed box that has only a CSS class.
 */
namespace Belbeto.XFormControls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;

    public class XFormDateTime : TextBox
    {
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue)
        {
            XFormDateTime dateBox = new XFormDateTime();
            dateBox.Attributes["xformtype"] = "XFormDateTime";
            if (node == null)
            {
                if (formType == XFormType.FormDesign)
                {
                    dateBox.CssClass = "cfd_textbox";
                }
                else
                {
                    dateBox.CssClass = "XForm-textbox-date";
                }
            }
            else
            {
                dateBox.ID = node.SelectSingleNode("id").InnerXml;
                XFormControlFactory.CreateWebAttribute(dateBox, "tableid", node);
                XFormControlFactory.CreateWebAttribute(dateBox, "tablename", node);
                XFormControlFactory.CreateWebAttribute(dateBox, "field", node);
                XFormControlFactory.CreateWebAttribute(dateBox, "row", node);
                XFormControlFactory.CreateWebAttribute(dateBox, "col", node);
                // Inside this branch bindtime is always set: it is copied when the element exists,
                // even if empty, and is otherwise "no".
                if (node.SelectSingleNode("bindtime") != null)
                    XFormControlFactory.CreateWebAttribute(dateBox, "bindtime", node);
                else
                    dateBox.Attributes["bindtime"] = "no";
                
                dateBox.Attributes["controltype"] = "XForm";
                if (formType == XFormType.FormDesign)
                {
                    dateBox.CssClass = "cfd_textbox";
                    dateBox.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormDateTime');");
                    // In design mode the configured value is carried only as an attribute, and the
                    // box text stays empty.
                    XFormControlFactory.CreateWebAttribute(dateBox, "value", node);
                }
                else
                {
                    dateBox.CssClass = "XForm-textbox-date";
                    // Today's date is used only when bindtime is exactly "now" and fieldValue is
                    // null, DBNull or prints as empty. Otherwise a non-empty value goes through
                    // DateTime.Parse under the current culture and is reformatted as yyyy-MM-dd,
                    // which drops any time of day. Text that is not a date throws FormatException.
                    if (dateBox.Attributes["bindtime"] == "now" && (fieldValue == System.DBNull.Value || fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString())))
                        dateBox.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    else
                        dateBox.Text = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString())) ? "" : DateTime.Parse(fieldValue.ToString()).ToString("yyyy-MM-dd");
                    // At run time the value element must exist, since it supplies the tooltip.
                    dateBox.ToolTip = node.SelectSingleNode("value").InnerXml;
                }
            }
            return dateBox;
        }
    }
}
