/*
 * Grid view that makes each data row call a client script function when clicked. It also labels
 * header cells with their bound column names so that script can build a row's JSON, and it turns
 * such JSON back into an UPDATE statement. Header cells get their field attribute in OnRowCreated,
 * data rows get the click handler in OnRowDataBound, and the embedded ajaxeditgrid.js is
 * registered in OnPreRender. BuildUpdateString is static and relies on EscapeValue, whose escaping
 * depends on the active SQL dialect.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using Belbeto.Portal.ACL;

namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// 支持行内编辑的GridView控件
    /// 编辑模式仅支持ajax，由于采用了MicrosoftAjax的方式进行更新，所以需要
    /// 自行进行开启和管理，只在OnSelectRow中指定一个JavaScript方法即可。
    /// </summary>
    public class AjaxEditGridView : LightPowerGridView
    {
        //行点击时调用脚本方法名称
        private const string ROW_CLIENT_CLICK_FUNCNAME = "ajaxGridRowClick";
        //改行对应数据的Key值属性名称
        private const string ROWID_KEYNAME = "rowid";
        //表头单元格上绑定列名的属性名称
        private const string FIELD_KEYNAME = "field";

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        public AjaxEditGridView()
        {
            // JsonClickMode is the attribute name that BindRowClientClick writes the handler
            // under, so 'onclick' makes the whole row clickable.
            this.JsonClickMode = "onclick";
        }

        /// <summary>
        /// 当前信息的访问级别
        /// </summary>
        public AccessLevel AccessLevel { get; set; }


        /// <summary>
        /// 过滤条件来源
        /// </summary>
        public List<ParamCtrlSource> ParamCtrlSource
        {
            get
            {
                // The list is kept in ViewState as a JSON string, so each read deserializes a new
                // list. Changes made to a returned list are lost unless the list is assigned back,
                // and reading before any assignment returns null.
                if (this.ViewState["ParamCtrlSource"] != null)
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    return js.Deserialize<List<ParamCtrlSource>>(Convert.ToString(this.ViewState["ParamCtrlSource"]));
                }
                else return null;
            }
            set
            {
                // Assigning null leaves the previously stored value in place.
                if (value != null)
                {
                    JavaScriptSerializer js = new JavaScriptSerializer();
                    this.ViewState["ParamCtrlSource"] = js.Serialize(value);
                }
            }
        }

        /// <summary>
        /// 绑定行点击时客户端脚本函数
        /// </summary>
        /// <param name="row"></param>
        private void BindRowClientClick(GridViewRow row)
        {
            // For row 3 of a grid whose ClientID is grid1, this writes
            // ajaxGridRowClick('grid1',3); into the row's click attribute.
            row.Attributes.Add(this.JsonClickMode, string.Format("{0}('{1}',{2});", ROW_CLIENT_CLICK_FUNCNAME, this.ClientID, row.RowIndex));
        }

        /// <summary>
        /// 注册脚本
        /// </summary>
        private void RegistScripts()
        {
            // The name must match the embedded resource's full manifest name, or the script is not
            // served.
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.ajaxeditgrid.js");
        }

        /// <summary>
        /// 初始化行
        /// </summary>
        /// <param name="row"></param>
        /// <param name="fields"></param>
        protected override void InitializeRow(GridViewRow row, System.Web.UI.WebControls.DataControlField[] fields)
        {
            base.InitializeRow(row, fields);
        }

        protected override void OnDataBound(EventArgs e)
        {
            base.OnDataBound(e);
        }

        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
        }

        /// <summary>
        /// 根据json构建更新语句
        /// </summary>
        /// <param name="jsonString"></param>
        /// <param name="tableName"></param>
        /// <param name="pkName"></param>
        public static string BuildUpdateString(string jsonString, string tableName, string pkName)
        {
            string sql = string.Empty;
            JavaScriptSerializer jsSer = new JavaScriptSerializer();
            Dictionary<string, string> list = new Dictionary<string, string>();
            try
            {
                // Any parse failure is rethrown as a plain Exception that carries only the
                // original message.
                list = jsSer.Deserialize<Dictionary<string, string>>(jsonString);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            // An empty JSON object yields an empty string instead of a statement.
            if (list.Count > 0)
            {
                StringBuilder strBld = new StringBuilder();
                foreach (var item in list)
                {
                    // The rowid entry goes only into the WHERE clause. Keys that are not a single
                    // run of word characters are dropped, so a key like 'name;x' never reaches the
                    // SET list.
                    if (item.Key != ROWID_KEYNAME && Regex.IsMatch(item.Key ?? string.Empty, @"^\w+$"))
                    {
                        strBld.AppendFormat("{0}='{1}',", item.Key, EscapeValue(item.Value));
                    }
                }
                // Example: {"rowid":"7","name":"O'Neil"} with table T and key column ID gives
                // UPDATE T SET name='O''Neil' WHERE ID='7'. A JSON object without a rowid key
                // makes the indexer throw KeyNotFoundException.
                sql = string.Format("UPDATE {0} SET {1} WHERE {2}='{3}'", tableName, strBld.ToString().TrimEnd(','),pkName,EscapeValue(list[ROWID_KEYNAME]));
            }
            return sql;
        }

        /// <summary>
        /// 转义字符串常量中的值：单引号加倍；MySQL 默认把反斜杠当转义符，也要加倍。
        /// </summary>
        private static string EscapeValue(string value)
        {
            // Null becomes an empty string, and each single quote is doubled, so it's becomes
            // it''s.
            string escaped = (value ?? string.Empty).Replace("'", "''");
            // Only under the MySQL dialect is each backslash doubled, so one backslash in the
            // value comes out as two.
            if (Belbeto.SqlDialect.SqlDialectFactory.DBDialectInstance.SqlDialectType == Belbeto.SqlDialect.SqlType.MySql)
                escaped = escaped.Replace("\\", "\\\\");
            return escaped;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The script resource is registered after base.OnPreRender on every request, even when
            // no rows are bound.
            RegistScripts();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        /// <summary>
        /// 表头单元格写出其绑定列名，脚本据此构建行json
        /// </summary>
        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            base.OnRowCreated(e);
            // Only header cells of BoundField columns get the field attribute; template and
            // command columns are left without one.
            if (e.Row.RowType == DataControlRowType.Header)
            {
                foreach (DataControlFieldHeaderCell hc in e.Row.Cells)
                {
                    BoundField field = hc.ContainingField as BoundField;
                    if (field != null) hc.Attributes.Add(FIELD_KEYNAME, field.DataField);
                }
            }
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            base.OnRowDataBound(e);
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Only data rows get the handler, so header, footer and pager rows never fire the
                // row click.
                BindRowClientClick(e.Row);
            }
        }
    }
}
