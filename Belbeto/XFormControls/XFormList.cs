/*
 * Builds the editable list grid used for a form's detail rows. CreateControl copies layout
 * attributes from the XML node, loads data through GetBindData, adds one template column per
 * RowItems child plus a delete column, and binds. GetBindData runs one batch that returns the
 * table's rows and its key field name from BusinessDictionary. It then fills a DeleteField column
 * with each row's key and adds placeholder rows with new GUID keys. GetKeyField looks up a table's
 * key field in the same dictionary and throws when the table is not registered.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Xml;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;


namespace Belbeto.XFormControls
{
    /// <summary>
    /// Grid可编辑表格控件
    /// </summary>
    public class XFormList : GridView
    {
        /// <summary>
        /// 输入详细列表
        /// </summary>
        /// <param name="node">xmlNode</param>
        /// <param name="formType">节点类型</param>
        /// <param name="fieldValue">节点绑定值，详细列表中未用到该参数，传null</param>
        /// <param name="dataList">hashtalbe节点绑定数据值</param>
        /// <returns>Control</returns>
        public static Control CreateControl(XmlNode node, XFormType formType, object fieldValue, Hashtable dataList)
        {
            XFormList gridView = new XFormList();
            // The node must contain id and tablename elements, since both are read through
            // InnerXml without a null check.
            gridView.ID = node.SelectSingleNode("id").InnerXml;
            gridView.AutoGenerateColumns = false;
            //加载自定义属性
            XFormControlFactory.CreateWebAttribute(gridView, "tableid", node);
            XFormControlFactory.CreateWebAttribute(gridView, "tablename", node);
            XFormControlFactory.CreateWebAttribute(gridView, "xformtype", node);
            XFormControlFactory.CreateWebAttribute(gridView, "row", node);
            XFormControlFactory.CreateWebAttribute(gridView, "col", node);
            XFormControlFactory.CreateWebAttribute(gridView, "controltype", node);
            XFormControlFactory.CreateWebAttribute(gridView, "condition", node);
            XFormControlFactory.CreateWebAttribute(gridView, "RowItems", node);
            XFormControlFactory.CreateWebAttribute(gridView, "contracttable", node);

            // Design mode hooks the grid to the designer's client script and keeps the value
            // element as an attribute; form mode shows it only as a tooltip when present.
            if (formType == XFormType.FormDesign)
            {
                //表单设计
                gridView.CssClass = "cfd_newformlisttable";    //样式
                gridView.Attributes.Add("onmousedown", "ControlAttribute(this,'XFormList');");
                XFormControlFactory.CreateWebAttribute(gridView, "value", node); //绑定值
            }
            else
            {
                //表单
                gridView.CssClass = "XForm_newformlisttable";
                if (node.SelectSingleNode("value") != null)
                    gridView.ToolTip = node.SelectSingleNode("value").InnerXml;
            }

            string tableName = node.SelectSingleNode("tablename").InnerXml;

            // Data is loaded before the columns are built because the delete column needs the key
            // field name from the second result table. Without a RowItems element no columns are
            // added, and with AutoGenerateColumns off the grid has none, though it is still bound.
            DataSet ds = GetBindData(node, dataList, formType, gridView);
            //树立表格列
            if (node.SelectSingleNode("RowItems") != null)
            {
                //grid显示项
                XmlNodeList rowNodes = node.SelectSingleNode("RowItems").ChildNodes;
                TemplateField tf;
                foreach (XmlNode nd in rowNodes)
                {
                    tf = new TemplateField();
                    // Each RowItems child needs a headertext element, and the child node itself
                    // goes to the item template, which reads its xformcontrol and datafield.
                    tf.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, nd.SelectSingleNode("headertext").InnerXml, nd, string.Empty, string.Empty, null, formType);
                    tf.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, nd.SelectSingleNode("headertext").InnerXml, nd, string.Empty, string.Empty, null, formType);
                    gridView.Columns.Add(tf);
                }
                //删除按钮
                TemplateField tfdel = new TemplateField();
                // The delete column receives the table name, the key field name and dataList,
                // which become attributes on each row's delete button.
                tfdel.ItemTemplate = new GridViewTemplate(DataControlRowType.DataRow, "删除", null, tableName, ds.Tables["keyField"].Rows[0][0].ToString(), dataList, formType);
                tfdel.HeaderTemplate = new GridViewTemplate(DataControlRowType.Header, "删除", null, tableName, ds.Tables["keyField"].Rows[0][0].ToString(), dataList, formType);
                gridView.Columns.Add(tfdel);
            }

            //绑定数据
            BindGridView(gridView, ds.Tables["dataTable"]);
            return gridView;
        }
        /// <summary>
        /// 获取关键字段
        /// </summary>
        /// <param name="tableName">数据表名</param>
        /// <returns>关键字段</returns>
        public static string GetKeyField(string tableName)
        {
            // An empty or null table name returns an empty string without querying.
            string keyField = string.Empty;
            if (!string.IsNullOrEmpty(tableName))
            {
                string sql = " SELECT KeyField FROM BusinessDictionary WHERE USTableName=@TableName";
                DbCommand command = XFormControlDataBase.XFormDB.GetSqlStringCommand(sql);
                XFormControlDataBase.XFormDB.AddInParameter(command, "@TableName", DbType.String, tableName);
                try
                {
                    // ExecuteScalar yields null when no dictionary row matches, so ToString throws
                    // and the wrapping exception reports the table, with the original as inner
                    // exception.
                    keyField = XFormControlDataBase.XFormDB.ExecuteScalar(command).ToString();
                }
                catch (Exception ex)
                {
                    throw new Exception("请联系管理员，检查数据表是否构建完整！", ex);
                }
            }
            return keyField;
        }

        /// <summary>
        /// 获取详细列表绑定的数据集
        /// </summary>
        /// <param name="node"></param>
        /// <param name="dataList"></param>
        /// <param name="formType"></param>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static DataSet GetBindData(XmlNode node, Hashtable dataList, XFormType formType,GridView grid)
        {

            //---获取需要绑定的数据
            string contractKeyField = string.Empty;
            // contracttable names a registered table whose key field name is used as the filter
            // column on this table's rows.
            if (node.SelectSingleNode("contracttable") != null)
            {
                contractKeyField = GetKeyField(node.SelectSingleNode("contracttable").InnerXml);
            }
            string tableName = node.SelectSingleNode("tablename").InnerXml; //数据表名
            //数据表须已在业务字典中登记，未登记时抛出异常
            GetKeyField(tableName);
            string condition = string.Empty;

            // The filter needs all three: a contract key field, dataList and a KeyFieldValue
            // entry; otherwise data mode reads every row. Example: key field OrderId and
            // KeyFieldValue 42 give WHERE OrderId=@KeyFieldValue with 42 bound.
            if (contractKeyField != string.Empty && dataList != null && dataList["KeyFieldValue"] != null)
                condition = string.Format("WHERE {0}=@KeyFieldValue", contractKeyField);

            string sqlitem = "";
            // Design mode uses WHERE 1=2 so only the column schema comes back, with no rows.
            if (formType == XFormType.FormDesign)
                sqlitem = string.Format(@"SELECT * FROM {0} WHERE 1=2;
                            SELECT KeyField FROM BusinessDictionary WHERE USTableName=@TableName", tableName);
            else
                sqlitem = string.Format(@"SELECT * FROM {0} {1};
                            SELECT KeyField FROM BusinessDictionary WHERE USTableName=@TableName", tableName, condition);
            DataSet ds = new DataSet();
            DbCommand command = XFormControlDataBase.XFormDB.GetSqlStringCommand(sqlitem);
            XFormControlDataBase.XFormDB.AddInParameter(command, "@TableName", DbType.String, tableName);
            if (condition != string.Empty)
                XFormControlDataBase.XFormDB.AddInParameter(command, "@KeyFieldValue", DbType.String, dataList["KeyFieldValue"].ToString());
            // The two result sets load in order as dataTable and keyField; the key field name is
            // read from keyField's first cell, a row that the earlier GetKeyField call has shown
            // to exist.
            XFormControlDataBase.XFormDB.LoadDataSet(command, ds, new string[] { "dataTable", "keyField" });

            // DeleteField is added after loading, so it exists whatever the table's schema, and
            // the delete button binds to it.
            ds.Tables[0].Columns.Add("DeleteField", typeof(string));

            if (formType == XFormType.FormDesign)
            {
                //供设计表单示例使用
                DataRow newRow = ds.Tables["dataTable"].NewRow();
                // The single sample row gets a fresh GUID as key, so the key column must accept a
                // GUID string.
                newRow[ds.Tables["keyField"].Rows[0][0].ToString()] = Guid.NewGuid().ToString();
                ds.Tables["dataTable"].Rows.Add(newRow);
            }
            else
            {
                foreach (DataRow dr in ds.Tables["dataTable"].Rows)
                {
                    // Every stored row exposes its own key through DeleteField.
                    dr["DeleteField"] = dr[ds.Tables["keyField"].Rows[0][0].ToString()];
                }

                // The grid always shows at least three rows: one stored row gets two blank rows
                // with fresh GUID keys, while five stored rows get none.
                if (ds.Tables["dataTable"].Rows.Count < 3)
                {
                    int missingRows = 3 - ds.Tables["dataTable"].Rows.Count;
                    for (int i = 0; i < missingRows; i++)
                    {
                        DataRow newRow = ds.Tables["dataTable"].NewRow();
                        newRow[ds.Tables["keyField"].Rows[0][0].ToString()] = Guid.NewGuid().ToString();
                        newRow["DeleteField"] = newRow[ds.Tables["keyField"].Rows[0][0].ToString()];
                        ds.Tables["dataTable"].Rows.Add(newRow);
                    }
                }
            }

            return ds;


        }



        /// <summary>
        /// 绑定数据到数据控件
        /// </summary>
        /// <param name="gridView">GridView</param>
        /// <param name="dtData">数据表</param>
        public static void BindGridView(GridView gridView, DataTable dtData)
        {
            // DataBind instantiates the column templates for each row and raises their DataBinding
            // handlers, which read from this table.
            gridView.DataSource = dtData;
            gridView.DataBind();
        }
    }

}
