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
            XFormDateTime time2 = new XFormDateTime();
            time2.Attributes["xformtype"] = "XFormDateTime";
            if (node == null)
            {
                if (formType == XFormType.FormDesign)
                {
                    time2.CssClass = "cfd_textbox";
                }
                else
                {
                    time2.CssClass = "XForm-textbox-date";
                }
            }
            else
            {
                time2.ID = node.SelectSingleNode("id").InnerXml;
                XFormControlFactory.CreateWebAttribute(time2, "tableid", node);
                XFormControlFactory.CreateWebAttribute(time2, "tablename", node);
                XFormControlFactory.CreateWebAttribute(time2, "field", node);
                XFormControlFactory.CreateWebAttribute(time2, "row", node);
                XFormControlFactory.CreateWebAttribute(time2, "col", node);
                if (node.SelectSingleNode("bindtime") != null)
                    XFormControlFactory.CreateWebAttribute(time2, "bindtime", node);
                else
                    time2.Attributes["bindtime"] = "no";
                
                time2.Attributes["controltype"] = "XForm";
                if (formType == XFormType.FormDesign)
                {
                    time2.CssClass = "cfd_textbox";
                    time2.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormDateTime');");
                    XFormControlFactory.CreateWebAttribute(time2, "value", node);
                }
                else
                {
                    time2.CssClass = "XForm-textbox-date";
                    if (time2.Attributes["bindtime"] == "now" && (fieldValue == System.DBNull.Value || fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString())))
                        time2.Text = DateTime.Now.ToString("yyyy-MM-dd");
                    else
                        time2.Text = (fieldValue == System.DBNull.Value) ? "" : (fieldValue == null || string.IsNullOrEmpty(fieldValue.ToString())) ? "" : DateTime.Parse(fieldValue.ToString()).ToString("yyyy-MM-dd");
                    time2.ToolTip = node.SelectSingleNode("value").InnerXml;
                }
            }
            return time2;
        }
    }
}
