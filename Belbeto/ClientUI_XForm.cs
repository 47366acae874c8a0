/*
 * Turns an XML form description into ASP.NET controls and nests them into HTML tables.
 * ClientUIForm builds one control per child of the first node through XFormControlFactory,
 * optionally filled from a data row, and passes the flat list to XForm. XForm picks out the
 * top-level controls and queues every table. LoadTable then moves each control into the row and
 * cell of the table whose ID equals the control's tableid attribute. Only top-level controls are
 * returned; controls placed into tables reach the page through the table that contains them.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using Belbeto.XFormControls;

namespace Belbeto
{
    /// <summary>
    /// 表单设计枚举
    /// </summary>
    public enum XFormType
    {
        FormDesign = 0,
        DataDesign = 1
    }

    /// <summary>
    /// 树
    /// </summary>
    public class ClientUIXForm
    {

        #region 表单内容树的组织
        /// <summary>
        /// 输入树结构，树的节点从xmlNodes创建
        /// </summary>
        /// <param name="nodeList">节点列表</param>
        /// <param name="formType">节点类型</param>
        /// <param name="newRow">数据行</param>
        /// <param name="dataList">数据哈希表</param>
        /// <returns></returns>
        public static List<Control> ClientUIForm(XmlNodeList nodeList, XFormType formType, DataRow newRow, Hashtable dataList)
        {
            List<Control> controlLists = new List<Control>();
            Control newControl;
            string fieldString;
            // Only the children of the first node in nodeList are read, so the list must be
            // non-empty; any further nodes are ignored.
            foreach (XmlNode nodeItem in nodeList[0].ChildNodes)
            {
                newControl = null;
                fieldString = string.Empty;
                // fieldString stays empty when the node has no field element, which sends it to
                // the no-value branches below.
                if (nodeItem.SelectSingleNode("field") != null)
                    fieldString = nodeItem.SelectSingleNode("field").InnerXml;
                // With a row, a node naming a field gets that column's value, e.g. field Name
                // passes newRow["Name"], so the row must contain that column. A node without a
                // field must then have an xformtype element, and only XFormList nodes also receive
                // dataList. Without a row, no control gets a value or dataList.
                if (newRow != null)
                {
                    //绑定值
                    if (fieldString != string.Empty)
                        newControl = XFormControlFactory.CreateControl(nodeItem, formType, null, newRow[fieldString],null);
                    else
                        if (nodeItem.SelectSingleNode("xformtype").InnerXml == "XFormList")
                            newControl = XFormControlFactory.CreateControl(nodeItem, formType, null, null, dataList);
                        else
                            newControl = XFormControlFactory.CreateControl(nodeItem, formType, null, null, null);
                }
                else
                    newControl = XFormControlFactory.CreateControl(nodeItem, formType, null, null, null);
                // Controls keep XML order, which is also the order in which LoadTable later adds
                // them to table cells.
                controlLists.Add(newControl);
            }
            return XForm(controlLists);
        }
        /// <summary>
        /// 对添加好的控件进行组装
        /// </summary>
        /// <param name="controlLists">控件列表</param>
        /// <returns></returns>
        public static List<Control> XForm(List<Control> controlLists)
        {
            // The root list is what the caller receives; the item list holds the tables to fill
            // plus the top-level non-table controls.
            List<Control> controlRootLists = new List<Control>();//装载控件表根表
            List<Control> controlItemLists = new List<Control>();//装载控件
            for (int i = 0; i < controlLists.Count; i++)
            {
                // Dispatch uses the exact runtime type name, so a subclass of these types falls to
                // the default branch.
                string controlString = controlLists[i].GetType().FullName;
                switch (controlString)
                {
                    case "Belbeto.XFormControls.XFormTable":
                        controlItemLists.Add(controlLists[i]);
                        // Every table is queued for filling, nested ones included, but only a
                        // table whose tableid is -1 becomes a root.
                        if (((HtmlTable)controlLists[i]).Attributes["tableid"] == "-1")
                        {
                            //加入为大表格
                            controlRootLists.Add(controlLists[i]);
                        }
                        break;
                    case "Belbeto.XFormControls.XFormHidden":
                        // A hidden field with an empty or -1 tableid is top-level; with any other
                        // tableid it is in neither list and reaches the page only through
                        // LoadTable.
                        if (string.IsNullOrEmpty(((HtmlControl)controlLists[i]).Attributes["tableid"]) || ((HtmlControl)controlLists[i]).Attributes["tableid"] == "-1")
                        {
                            controlItemLists.Add(controlLists[i]);
                            controlRootLists.Add(controlLists[i]);
                        }
                        break;
                    default:
                        // Every other control must be a WebControl or the cast throws; the same
                        // top-level rule applies to it.
                        if (string.IsNullOrEmpty(((WebControl)controlLists[i]).Attributes["tableid"]) || ((WebControl)controlLists[i]).Attributes["tableid"] == "-1")
                        {
                            controlItemLists.Add(controlLists[i]);
                            controlRootLists.Add(controlLists[i]);
                        }
                        break;
                }
            }

            // 对主表进行处理
            for (int i = 0; i < controlItemLists.Count; i++)
            {
                string controlString = controlItemLists[i].GetType().FullName;
                switch (controlString)
                {
                    case "Belbeto.XFormControls.XFormTable":

                        // Each table scans the whole original list, so a control nested two levels
                        // deep is placed when its own parent table is processed, whatever order
                        // the tables come in.
                        HtmlTable tableMain = (HtmlTable)controlItemLists[i];

                        //添加表格
                        LoadTable(controlLists, tableMain);
                        break;
                }
            }
            // A control whose tableid matches no table ID is in neither list and is absent from
            // the result.
            return controlRootLists;
        }

        #region 一级表单组装
        /// <summary>
        /// 装载表单
        /// </summary>
        /// <param name="controlLists">控件列表</param>
        /// <param name="tableMain">主表</param>
        protected static void LoadTable(List<Control> controlLists, HtmlTable tableMain)
        {
            // Every control is examined, roots included, so each must carry numeric position
            // attributes or int.Parse throws, even for controls that do not belong to this table.
            for (int i = 0; i < controlLists.Count; i++)
            {
                Control control = controlLists[i];
                string controlString = control.GetType().FullName;

                //所在的行
                int row = -1;
                //所在的列
                int col = -1;
                //所在的表ID
                string tableId = "";
                switch (controlString)
                {
                    // Tables record their own position in trpos and tdpos, while other controls
                    // use row and col.
                    case "Belbeto.XFormControls.XFormTable":
                        HtmlTable table = (HtmlTable)control;
                        tableId = table.Attributes["tableid"];
                        row = int.Parse(table.Attributes["trpos"]);
                        col = int.Parse(table.Attributes["tdpos"]);
                        break;
                    case "Belbeto.XFormControls.XFormHidden":
                        HtmlControl htmlcontrol = (HtmlControl)control;
                        tableId = htmlcontrol.Attributes["tableid"];
                        row = int.Parse(htmlcontrol.Attributes["row"]);
                        col = int.Parse(htmlcontrol.Attributes["col"]);
                        break;
                    default:
                        WebControl webcontrol = (WebControl)control;
                        tableId = webcontrol.Attributes["tableid"];
                        row = int.Parse(webcontrol.Attributes["row"]);
                        col = int.Parse(webcontrol.Attributes["col"]);
                        break;
                }
                //添加到对应的表格中
                if (tableId == tableMain.ID)
                {
                    // Example: a text box with tableid t1, row 1 and col 2 lands in
                    // Rows[1].Cells[2] of the table whose ID is t1; an index outside the table's
                    // rows or cells throws.
                    tableMain.Rows[row].Cells[col].Controls.Add(control);
                }
            }
        }

        #endregion

        #endregion
    }
}
