/*
 * Supplies the header and item templates for the columns of the editable list grid. InstantiateIn
 * creates a header label or, for data rows, a delete button or a control built by
 * XFormControlFactory from the column's XML. It hooks each data-row control to
 * xformControl_DataBinding. When the grid binds, that handler reads the current row's value for
 * the control's datafield attribute and writes it into the control according to its xformtype
 * attribute. The constructor arguments fix which of these behaviours an instance has.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

namespace Belbeto.XFormControls
{
    /// <summary>
    /// 模板类
    /// </summary>
   public class GridViewTemplate: ITemplate
    {
       /// <summary>
       /// Selects whether InstantiateIn builds a header label or a data-row control; any other row
       /// type gets no content.
       /// </summary>
       private DataControlRowType templateType;
       /// <summary>
       /// Used both as the header text and as the value that switches the data-row path to the
       /// delete button.
       /// </summary>
       private string columnName;
        /// <summary>
        /// 自定义xml节点
        /// </summary>
       private XmlNode nodeItem;
       /// <summary>
       /// 用于删除按钮的数据表名
       /// </summary>
       private string tableName; 
       /// <summary>
       /// 用于删除按钮的主键
       /// </summary>
       private string keyField;
        /// <summary>
        /// hashtable值，用于删除按钮
        /// </summary>
       private Hashtable dataList;
        /// <summary>
        /// 是否表单设计
        /// </summary>
       private XFormType formType;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="type"></param>
        /// <param name="colname"></param>
        /// <param name="node"></param>
        /// <param name="tableNameItem"></param>
        /// <param name="keyFieldItem"></param>
        /// <param name="hashtable"></param>
        /// <param name="formTypeParams"></param>
       public GridViewTemplate(DataControlRowType type, string colname, XmlNode node, string tableNameItem, string keyFieldItem, Hashtable hashtable,XFormType formTypeParams )
       {
           templateType = type;
           columnName = colname;
           nodeItem = node;
           tableName = tableNameItem;
           keyField = keyFieldItem;
           dataList = hashtable;
           formType = formTypeParams;
       }
        /// <summary>
        /// 模板实例化对象
        /// </summary>
        /// <param name="container"></param>
       public void InstantiateIn(Control container)
       {
           switch (templateType)
           {
               case DataControlRowType.Header:
                   Label label = new Label();
                   label.Text = columnName;
                   container.Controls.Add(label);
                   break;
               case DataControlRowType.DataRow:
                   Control xformControl = new Control();
                   // Only this header text selects the delete button, which binds to DeleteField
                   // (filled by GetBindData with each row's key) and whose xformtype Button routes
                   // it to the delete branch of the binding handler. Any other column gets a
                   // control built by the factory from its node's xformcontrol element, with
                   // datafield copied from the node; both elements are required, and the created
                   // control must be a WebControl.
                   if (columnName == "删除")
                   {
                       //创建删除按钮
                       xformControl=new Button();
                       ((WebControl)xformControl).Attributes["datafield"] = "DeleteField";
                       ((WebControl)xformControl).Attributes["xformtype"] = "Button";
                       ((WebControl)xformControl).Attributes["tablename"] = tableName;
                       ((WebControl)xformControl).Attributes["keyfield"] = keyField;
                       // Example: with KeyFieldValue 42 the attribute reads "KeyFieldValue,42;";
                       // without dataList no hashtable attribute is set.
                       if (dataList != null)
                       {
                           StringBuilder sb = new StringBuilder();
                           sb.Append(string.Format("KeyFieldValue,{0};", dataList["KeyFieldValue"]));
                           ((WebControl)xformControl).Attributes["hashtable"] = sb.ToString();
                       }
                   }
                   else
                   {
                       //表单列表
                       xformControl = XFormControlFactory.CreateControl(null, formType, nodeItem.SelectSingleNode("xformcontrol").InnerXml, null, null);
                       ((WebControl)xformControl).Attributes["datafield"] = nodeItem.SelectSingleNode("datafield").InnerXml;
                   }
                   // Values are filled during the DataBinding event because the row's data item is
                   // available only while the grid binds.
                   xformControl.DataBinding += new EventHandler(xformControl_DataBinding);
                   container.Controls.Add(xformControl);
                   break;
           }
       }

       /// <summary>
       /// 绑定数据
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
       protected void xformControl_DataBinding(object sender, EventArgs e)
       {
           WebControl targetControl = (WebControl)sender;
           // The template content sits directly in a grid cell, so its naming container is the
           // GridViewRow whose DataItem holds the row's data.
           GridViewRow gvr = (GridViewRow)targetControl.NamingContainer;
           string controltype = targetControl.Attributes["xformtype"];
           // A control without a datafield attribute is left untouched; otherwise any xformtype
           // not listed below, including a missing one, reaches the default branch and throws.
           if (((WebControl)sender).Attributes["datafield"] != null)
           {
               // Each branch reads the named column of the current row with DataBinder.Eval and
               // converts it with ToString, so a DBNull value becomes an empty string.
               string thisField = targetControl.Attributes["datafield"];
               switch (controltype)
               {
                   case "XFormButton":
                       ((XFormButton)targetControl).Text = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   case "XFormDataSet":
                       ((XFormDataSet)targetControl).Text = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   case "XFormTextBox":
                       ((XFormTextBox)targetControl).Text = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   case "XFormLabel":
                       ((XFormLabel)targetControl).Text = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   case "XFormDateTime":
                       ((XFormDateTime)targetControl).Text = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   case "XFormIntBox":
                       ((XFormIntBox)targetControl).Text = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   case "XFormDoubleBox":
                       ((XFormDoubleBox)targetControl).Text = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   // List controls take the value as SelectedValue, so it selects the matching
                   // item rather than setting text.
                   case "XFormDropdownList":
                       ((XFormDropdownList)targetControl).SelectedValue = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   case "XFormRadioButtonList":
                       ((XFormRadioButtonList)targetControl).SelectedValue = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       break;
                   case "Button":
                       // deletevalue holds the row key copied from DeleteField, and the button ID
                       // is built from "btn" plus its CommandArgument.
                       targetControl.Attributes["deletevalue"] = DataBinder.Eval(gvr.DataItem, thisField).ToString();
                       ((Button)targetControl).CssClass = "cfd_button2";
                       ((Button)targetControl).Text = "删除";
                       ((Button)targetControl).ID = string.Format("btn{0}", ((Button)targetControl).CommandArgument);
                       // The client handler DeleteGridViewRow is attached only in data mode, so in
                       // form design pressing the button does not call it.
                       if (formType == XFormType.DataDesign)
                           ((Button)targetControl).Attributes.Add("onmousedown", string.Format("return DeleteGridViewRow(this);"));
                       break;
                   default:
                       throw new Exception("绑定详细列表出错，请联系管理员");
               }
           }
       }
    }
}
