/*
 * Fills ASP.NET list controls from query results, data sources, enums, ObjectEnum lists and
 * PortalParam items. It also converts a CheckBoxList's selection to and from a small XML string.
 * Every fill method clears the control's items first, and for a DropDownList may then insert an
 * empty-valued prompt at index 0. The data-binding overloads all end in the six-argument
 * FillControlByData, which also applies a selected value. GetXmlValue writes a root element with
 * one o child per checked item, and SetValueByXml and ShowValueByXml read that same shape back.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Xml;
using Belbeto.Configuration;
using Belbeto.Framework;
using Belbeto.SqlDialect;

namespace Belbeto.Portal
{
    /// <summary>
    /// 统统的Web表单控件操作辅助类
    /// </summary>
    public class PortalUIHelper
    {
        /// <summary>
        /// Prompt text, inserted with an empty value, when a DropDownList is filled without a tip
        /// of its own.
        /// </summary>
        public const string DataSelectTip = "请选择";

        #region 绑定数据到表单控件
        #region DropDownList DataBing
        /// <summary>
        /// 绑定数据到一个或多个DropDownList上
        /// </summary>
        /// <param name="ddl"></param>
        /// <param name="sql"></param>
        /// <param name="text"></param>
        /// <param name="value"></param>
        /// <param name="defaultItem"></param>
        [Obsolete("不能直接传入SQL语句 by devuser")]
        public static void FillDropDownList(DropDownList ddl, string sql, string text, string value, System.Web.UI.WebControls.ListItem defaultItem)
        {
            // The sql string runs as plain text against the portal database, and only its first
            // result table is bound.
            DataTable ddlTable = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];

            // A null defaultItem still yields the DataSelectTip prompt, because FillControlByData
            // inserts one for every DropDownList.
            FillControlByData(ddl, ddlTable, text, value, defaultItem);
        }

        /// <summary>
        /// 绑定数据到DropDownList
        /// </summary>
        /// <param name="ddl"></param>
        /// <param name="sql"></param>
        /// <param name="text"></param>
        /// <param name="value"></param>
        [Obsolete("不能直接传入SQL语句 by devuser")]
        public static void FillDropDownList(DropDownList ddl, string sql, string text, string value)
        {
            PortalUIHelper.FillDropDownList(ddl, sql, text, value, null);
        }
        #endregion

        #region 绑定普通数据的方法
        /// <summary>
        /// 绑定普通数据
        /// </summary>
        /// <param name="ctrl">绑定指定的表单控件</param>
        /// <param name="data">指定绑定的数据</param>
        /// <param name="text">文本字段的名称</param>
        /// <param name="value">值字段的名称</param>
        public static void FillControlByData(ListControl ctrl, object data, string text, string value)
        {
            // Passes null for both tip and selected value: a DropDownList still gets the
            // DataSelectTip prompt, while other list controls get no extra item.
            PortalUIHelper.FillControlByData(ctrl, data, text, value, null, null);
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="ctrl">绑定指定的表单控件</param>
        /// <param name="data">指定绑定的数据</param>
        /// <param name="text">文本字段的名称</param>
        /// <param name="value">值字段的名称</param>
        /// <param name="selectTip">默认项</param>
        public static void FillControlByData(ListControl ctrl, DataTable data, string text, string value, string selectTip)
        {
            PortalUIHelper.FillControlByData(ctrl, data, text, value, new ListItem(selectTip, string.Empty), null);
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="ctrl">绑定指定的表单控件</param>
        /// <param name="data">指定绑定的数据</param>
        /// <param name="text">文本字段的名称</param>
        /// <param name="value">值字段的名称</param>
        /// <param name="selectTip">默认项</param>
        public static void FillControlByData(ListControl ctrl, object data, string text, string value, ListItem selectTip)
        {
            PortalUIHelper.FillControlByData(ctrl, data, text, value, selectTip, null);
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        /// <param name="ctrl">绑定指定的表单控件</param>
        /// <param name="data">指定绑定的数据</param>
        /// <param name="text">文本字段的名称</param>
        /// <param name="value">值字段的名称</param>
        /// <param name="selectTip">默认项</param>
        /// <param name="selectedValue">选择值</param>       
        public static void FillControlByData(ListControl ctrl, object data, string text, string value, ListItem selectTip, string selectedValue)
        {
            // The order matters. DataBind rebuilds the cleared items, the prompt is inserted
            // afterwards so it lands at index 0 above the bound rows, and the selection is applied
            // last so it can find any of them.
            ctrl.Items.Clear();
            ctrl.DataTextField = text;
            ctrl.DataValueField = value;
            ctrl.DataSource = data;
            ctrl.DataBind();
            if (ctrl is DropDownList)
            {
                if (selectTip != null)
                {
                    ctrl.Items.Insert(0, selectTip);
                }
                else
                {
                    ctrl.Items.Insert(0, new ListItem(PortalUIHelper.DataSelectTip, string.Empty));
                }
            }
            if (!string.IsNullOrEmpty(selectedValue))
            {
                //选中值
                ctrl.SelectedIndex = -1;
                // SelectedIndex is reset to -1 first so no earlier selection remains. A value that
                // matches no item makes SelectedValue throw ArgumentOutOfRangeException, and a
                // null or empty selectedValue leaves the selection as DataBind left it.
                ctrl.SelectedValue = selectedValue;
            }
        }

        #endregion
        #endregion

        #region 绑定枚举数据
        /// <summary>
        /// 绑定枚举数据
        /// </summary>
        /// <param name="list">绑定的表单控件</param>
        /// <param name="type">枚举类型</param>
        public static void FillControlByEnum(ListControl col, Type type)
        {
            // Defaults: item values are the numeric enum values, and a DropDownList gets the
            // DataSelectTip prompt.
            FillControlByEnum(col, type, true, PortalUIHelper.DataSelectTip);
        }

        /// <summary>
        /// 绑定枚举数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="type"></param>
        /// <param name="selectTip"></param>
        public static void FillControlByEnum(ListControl col, Type type, String selectTip)
        {
            FillControlByEnum(col, type, true, selectTip);
        }

        /// <summary>
        /// 绑定枚举数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="type"></param>
        /// <param name="isWithValue"></param>
        /// <param name="selectTip"></param>
        public static void FillControlByEnum(ListControl ctrl, Type type, bool isWithValue, String selectTip)
        {
            ctrl.Items.Clear();
            // Each value is unboxed to int, so the enum must have int as its underlying type; any
            // other underlying type fails the cast with InvalidCastException.
            foreach (int value in Enum.GetValues(type))
            {
                string text = Enum.GetName(type, value);
                string val = value.ToString();
                // For enum { Low = 1, High = 2 }, isWithValue true gives items Low/1 and High/2,
                // and false gives Low/Low and High/High.
                ctrl.Items.Add(new ListItem(text, isWithValue ? val : text));
            }
            // Unlike FillControlByData, a null or empty selectTip adds no prompt item.
            if (ctrl is DropDownList && !string.IsNullOrEmpty(selectTip))
            {
                ctrl.Items.Insert(0, new ListItem(selectTip, string.Empty));
            }
        }

        /// <summary>
        /// 绑定枚举数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="type"></param>
        /// <param name="isWithValue"></param>
        /// <param name="selectTip"></param>
        public static void FillControlByDescriptionEnum(ListControl ctrl, Type type, bool isWithValue, String selectTip)
        {
            ctrl.Items.Clear();
            foreach (ObjectEnum obj in ObjectEnum.GetEnumList(type))
            {
                // Text is always the entry's DisplayName; the value is its Index when isWithValue
                // is true, otherwise its Code.
                ctrl.Items.Add(new ListItem(obj.DisplayName, isWithValue ? obj.Index.ToString() : obj.Code));
            }
            if (!string.IsNullOrEmpty(selectTip) && ctrl is DropDownList)
            {
                ListItem defaultItem = new ListItem(selectTip, string.Empty);
                ctrl.Items.Insert(0, defaultItem);
            }
        }

        /// <summary>
        /// 绑定枚举数据
        /// </summary>
        /// <param name="list"></param>
        /// <param name="type"></param>
        /// <param name="isWithValue">是否传绑定的值 </param>
        public static void FillControlByDescriptionEnum(ListControl ctrl, Type type, bool isWithValue)
        {
            PortalUIHelper.FillControlByDescriptionEnum(ctrl, type, isWithValue, PortalUIHelper.DataSelectTip);
        }

        #endregion

        #region 绑定门户的参数说明参数

        /// <summary>
        /// 绑定PortalParam数据
        /// </summary>
        /// <param name="ctrl"></param>
        /// <param name="param"></param>
        /// <param name="isWithValue"></param>
        /// <param name="selectTip"></param>
        public static void FillControlByPortalParam(ListControl ctrl, PortalParam param, bool isWithValue, String selectTip)
        {
            ctrl.Items.Clear();
            foreach (PortalParam.Item item in param.Items)
            {
                string text = item.Text;
                string val = item.Value;
                // An item without a Value falls back to its Text, so an item with Text Yes and an
                // empty Value gets the value Yes; with isWithValue false the value is always the
                // Text.
                if (string.IsNullOrEmpty(val))
                {
                    val = text;
                }
                ctrl.Items.Add(new ListItem(item.Text, isWithValue ? val : text));
            }
            if (!string.IsNullOrEmpty(selectTip) && ctrl is DropDownList)
            {
                ListItem defaultItem = new ListItem(selectTip, string.Empty);
                ctrl.Items.Insert(0, defaultItem);
            }
        }
        #endregion

        #region 

        /// <summary>
        /// 获取XML格式的CheckBoxList中选项数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string GetXmlValue(CheckBoxList list)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<root></root>");
            XmlNode xmlRoot = xmlDoc.DocumentElement;
            // selectCount only records whether anything was written, so an all-unchecked list
            // gives an empty string rather than an empty root element.
            int selectCount = 0;
            foreach (ListItem item in list.Items)
            {
                if (item.Selected)
                {
                    selectCount++;
                    XmlElement xmlElement = xmlDoc.CreateElement("o");
                    XmlAttribute attrVal = xmlDoc.CreateAttribute("val");
                    XmlAttribute attrText = xmlDoc.CreateAttribute("text");
                    attrVal.Value = item.Value;
                    attrText.Value = item.Text;

                    // For checked items A (value 1) and B (value 2) the result is a root element
                    // holding two o elements, with val 1, text A and val 2, text B. XmlDocument
                    // escapes special characters in the attribute values.
                    xmlRoot.AppendChild(xmlElement);
                    xmlElement.Attributes.Append(attrVal);
                    xmlElement.Attributes.Append(attrText);
                }
            }
            if (selectCount == 0)
            {
                return String.Empty;
            }
            return xmlDoc.OuterXml;
        }
        /// <summary>
        /// 根据XML格式的数据设置CheckBoxList中选中项
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="list"></param>
        public static void SetValueByXml(string xml, CheckBoxList list)
        {
            //判断是不是空  如果是空就不选中
            if (String.IsNullOrEmpty(xml))
            {
                // A null or empty string unchecks every item.
                foreach (ListItem item in list.Items)
                {
                    item.Selected = false;
                }

                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not fetched
            // while loading.
            xmlDoc.XmlResolver = null;

            xmlDoc.LoadXml(xml);
            var xmlRoot = xmlDoc.SelectNodes("root/o");
            // Only items named in the XML are checked. Items already checked but not named stay
            // checked, because this branch never clears them.
            foreach (XmlNode node in xmlRoot)
            {
                // Every o element needs a val attribute; without one, the indexer yields null and
                // reading Value throws NullReferenceException.
                string val = node.Attributes["val"].Value;

                foreach (ListItem item in list.Items)
                {
                    if (item.Value == val)
                    {
                        item.Selected = true;
                        // Stops at the first item with that value, so when values repeat only the
                        // first of them is checked.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// 显示XML格式中指定的信息
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="splitTip"></param>
        /// <returns></returns>
        public static string ShowValueByXml(string xml, char splitTip)
        {
            // Null or empty input gives an empty string.
            string s = string.Empty;
            if (string.IsNullOrEmpty(xml))
            {
                return s;
            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);
            var xmlRoot = xmlDoc.SelectNodes("root/o");
            foreach (XmlNode node in xmlRoot)
            {
                string val = node.Attributes["text"].Value;
                // Texts are joined in document order, each followed by the separator: texts A and
                // B with a comma build A,B, with a trailing comma.
                s += val + splitTip.ToString();//根据传入的分隔符分割文本框中的值
            }
            // Trim strips the separator from both ends. That turns the trailing-comma string into
            // A,B, but it also removes a separator that starts the first text or ends the last.
            s = s.Trim(splitTip);//清掉末尾多余的
            return s;
        }
        #endregion

    }
}
