/*
 * Turns a form-definition XML node into an ASP.NET control. It reads the node's xformtype child
 * and calls the static CreateControl of the matching XForm control class. Each builder copies
 * chosen child elements of the node onto its control as HTML attributes, using CreateWebAttribute
 * or CreateHtmlAttribute. Styling and client script depend on whether the form type is FormDesign,
 * and outside design mode most builders also load fieldValue into the control.
 */
namespace Belbeto
{
    using System;
    using System.Collections;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Xml;
    using Belbeto.XFormControls;

    public class XFormControlFactory
    {
        /// <summary>
        /// The control kind comes from the node when one is given and from xFormType only when node
        /// is null. An unrecognised kind throws instead of returning null. Only the list builder
        /// receives dataList.
        /// </summary>
        public static Control CreateControl(XmlNode node, XFormType formType, string xFormType, object fieldValue, Hashtable dataList)
        {
            Control control = null;
            string key = string.Empty;
            if (node == null)
                key = xFormType;
            else
                key = node.SelectSingleNode("xformtype").InnerXml;
            // With a node, its xformtype element must exist, because InnerXml is read from the
            // SelectSingleNode result without a null check. The button, table, data-set, drop-down
            // and check-box builders also read the node directly, so they need a non-null node.
            switch (key)
            {
                case "XFormButton":
                    control = XFormButton.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormTable":
                    control = XFormTable.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormDataSet":
                    control = XFormDataSet.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormTextBox":
                    control = XFormTextBox.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormLabel":
                    control = XFormLabel.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormDateTime":
                    control = XFormDateTime.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormIntBox":
                    control = XFormIntBox.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormDoubleBox":
                    control = XFormDoubleBox.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormDropdownList":
                    control = XFormDropdownList.CreateControl(node, formType, fieldValue);
                    break;
                case "XFormList":
                    control = XFormList.CreateControl(node, formType, fieldValue, dataList);
                    break;

                case "XFormRadioButtonList":
                    control = XFormRadioButtonList.CreateControl(node, formType, fieldValue);
                    break;

                case "XFormCheckBoxList":
                    control = XFormCheckBoxList.CreateControl(node, formType, fieldValue);
                    break;
                case "XFormHidden":
                    control = XFormHidden.CreateControl(node, formType, fieldValue);
                    break;
                // Any key not named above, including an empty string, ends here with a general
                // Exception.
                default:
                    throw new Exception("创建自定义控件出错");
            }
            return control;
        }

        /// <summary>
        /// Copies the inner XML of the node's child element named by attribute into the control
        /// attribute of the same name. For example, "row" with &lt;row&gt;3&lt;/row&gt; sets
        /// Attributes["row"] to "3". A null node or a missing child leaves the control unchanged,
        /// so optional elements are safe to pass.
        /// </summary>
        public static void CreateWebAttribute(WebControl control, string attribute, XmlNode node)
        {
            if ((node != null) && (node.SelectSingleNode(attribute) != null))
                control.Attributes[attribute] = node.SelectSingleNode(attribute).InnerXml;
        }

        /// <summary>
        /// Does the same copy for HtmlControl targets such as the hidden input and the table, which
        /// are not WebControls and so need their own overload.
        /// </summary>
        public static void CreateHtmlAttribute(HtmlControl control, string attribute, XmlNode node)
        {
            if ((node != null) && (node.SelectSingleNode(attribute) != null))
                control.Attributes[attribute] = node.SelectSingleNode(attribute).InnerXml;
        }
    }
}
