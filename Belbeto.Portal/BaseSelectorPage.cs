/*
 * Abstract base for selector pages; each subclass supplies LoadData and can override the finish,
 * autocomplete and data hooks. Filters come from FilterArray or the f request value. They are read
 * either as a pipe-separated list by position or as a JSON object by key, and the keyed form falls
 * back to the query string. Selections travel as XML through the master page, which must implement
 * IObjectSelector. That XML is a root element holding one o element per object, with id, name and
 * att-prefixed extra attributes. SelectorParameter builds, parses and trims this format,
 * SelectedItems flattens it into value lists, and GetJsonStr turns up to ten rows of a subclass
 * table into autocomplete JSON.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using Belbeto.Framework;
using Belbeto.Portal.UI;
using Belbeto.Portal.UI.Controls;
using System.Web.Script.Serialization;
using Belbeto.Portal.ACL;
using System.Xml;
using System;
using System.Data.Common;
using System.Web;
using Belbeto.Portal.BDM;
namespace Belbeto.Portal
{
    /// <summary>
    /// 所有选择器的基类，请继承此类使用
    /// </summary>
    public abstract class BaseSelectorPage : BasePage
    {
        /// <summary>
        /// Each concrete selector must supply its own data loading.
        /// </summary>
        public abstract override void LoadData();

        #region SelectParameterProperties

        #region filterField
        /// <summary>
        /// Value set explicitly; when it is null or empty, the getter reads the f request value
        /// again on every access.
        /// </summary>
        private string filterArray;

        /// <summary>
        /// 所有过滤器值
        /// </summary>
        public string FilterArray
        {
            get
            {
                if (!string.IsNullOrEmpty(filterArray))
                {
                    return filterArray;
                }
                return Request["f"];
            }
            set { filterArray = value; }
        }
        
        /// <summary>
        /// Cache of the split filter, filled on the first GetObjectFilter call and kept afterwards,
        /// so later changes to FilterArray do not reach it.
        /// </summary>
        private string[] FilterSplit;
        [Obsolete("请使用ParseObjectFilter")]
        protected string GetObjectFilter(object field)
        {

            // Returns null when there is no filter at all, but an empty string when the index is
            // past the end. For example, with FilterArray "a|b", field 1 gives b and field 2 gives
            // an empty string.
            if (string.IsNullOrEmpty(FilterArray))
            {
                return null;
            }
            if (FilterSplit == null)
            {
                FilterSplit = FilterArray.Split('|');
            }
            // field must be a boxed int or an int-based enum; unboxing any other type throws
            // InvalidCastException.
            if ((int)field >= FilterSplit.Length)
            {
                return string.Empty;
            }
            return FilterSplit[(int)field];
        }

        /// <summary>
        /// Reads FilterArray as a JSON object and returns the value whose key matches field
        /// ignoring case; for example, {"Dept":"D1"} with field "dept" gives "D1". The value is
        /// cast directly, so T must be exactly the runtime type the serializer produced. A missing
        /// key yields default(T).
        /// </summary>
        protected T ParseObjectFilter<T>(object field)
        {
            if (!string.IsNullOrEmpty(FilterArray))
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                // A pipe-separated filter is not valid JSON and makes deserialization throw, and a
                // JSON array fails the dictionary cast; a filter string cannot serve both this
                // method and GetObjectFilter.
                Dictionary<string, object> dicFilter = (Dictionary<string, object>)js.DeserializeObject(this.FilterArray);
                foreach (KeyValuePair<string, object> filter in dicFilter)
                {
                    if (string.Compare(filter.Key, field.ToString(), true) == 0)
                    {
                        return (T)filter.Value;
                    }
                }
            }
            else
            {
                // Used only when no filter string exists at all: the query-string value whose name
                // is field's text.
                string value = Request.QueryString[Convert.ToString(field)];
                if (!string.IsNullOrEmpty(value))
                {
                    // The string is boxed and then cast, so only T of string or object succeeds;
                    // any other T throws InvalidCastException.
                    return (T)(object)value;
                }
            }
            // Reached when no key matches or the query value is missing or empty.
            return default(T);
        }
        #endregion
        #region CustomerFinish



        /// <summary>
        /// Client script that defines a global flag. OnInit registers it only when a subclass
        /// overrides DoCustomerFinish to return true.
        /// </summary>
        protected const string DoFinishFlag = "var $doMyFinish=1;";
        protected virtual bool DoCustomerFinish
        {
            get { return false; }
        }
        #endregion
        #region BelongMaster
        /// <summary>
        /// Null when the page has no master or the master does not implement IObjectSelector; the
        /// three XML properties below then throw NullReferenceException.
        /// </summary>
        protected IObjectSelector SelectorMaster
        {
            get
            {
                return this.Master as IObjectSelector;
            }
        }
        #endregion
        #endregion

        #region SelectedItems
        protected string OutputXMLString
        {
            get
            {
                return this.SelectorMaster.OutputXML;
            }
        }
        protected string InputXMLString
        {
            get
            {
                return this.SelectorMaster.InputXML;
            }
        }

        protected string ExtendParamValue
        {
            get
            {
                return this.SelectorMaster.ExtendParamValue;
            }
        }

        /// <summary>
        /// Parses OutputXMLString and returns one list per o element anywhere in the document,
        /// holding its attribute values in document order. For example, &lt;root&gt;&lt;o id="1"
        /// name="A" att2="x"/&gt;&lt;/root&gt; gives [["1","A","x"]]. Attribute names are dropped,
        /// so callers rely on position.
        /// </summary>
        protected List<List<object>> SelectedItems
        {
            get
            {
                List<List<object>> objectsList = null;
                try
                {
                    XmlDocument fieldDoc = new XmlDocument();
                    fieldDoc.LoadXml(this.OutputXMLString);
                    XmlNodeList objects = fieldDoc.SelectNodes("//o");
                    objectsList = new List<List<object>>(objects.Count);
                    foreach (XmlNode node in objects)
                    {
                        List<object> fields = new List<object>(node.Attributes.Count);
                        foreach (XmlAttribute att in node.Attributes)
                        {
                            fields.Add(att.Value);
                        }
                        objectsList.Add(fields);
                    }
                }
                catch (Exception ex)
                {
                    ex.HandleException();
                }

                return objectsList;
            }
        }
        #endregion

        protected override void OnInit(EventArgs e)
        {
            //注册脚本
            if (DoCustomerFinish)
            {
                // The final true makes ScriptManager wrap the flag in script tags; registration
                // happens before base initialization runs.
                ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "DoFinish", DoFinishFlag, true);
            }

            base.OnInit(e);
        }


        /// <summary>
        /// 选择器确认按钮事件
        /// </summary>
        public virtual void DoFinish()
        {
            // The default confirm action only closes the window through CloseWindow; overrides can
            // run their own work first.
            this.CloseWindow();
        }

        #region CommunicationWithClient
        /// <summary>
        /// Names of the client-side JavaScript functions that the AddDefaultObject startup scripts
        /// call.
        /// </summary>
        protected const string AddJsonClick = "addObject";
        protected const string AddDefualtJsonClick = "addDefualtObject";
        /// <summary>
        /// Finds the row's index in its table, takes the DataRowView at that index in the table's
        /// DefaultView, serializes it through the grid, and registers a call such as
        /// addDefualtObject({...},true). View index matches table index only while the default view
        /// is unsorted and unfiltered. A row not in its table gives index -1, and the indexer
        /// throws.
        /// </summary>
        protected virtual void AddDefaultObject(DataRow defaultRow, LightPowerGridView grid, bool single = true)
        {
            DataView dv = defaultRow.Table.DefaultView;
            DataRowView drv = dv[dv.Table.Rows.IndexOf(defaultRow)];
            string jsonStr = grid.GetJsonString(drv);
            string script = "{0}({1},{2});";
            // The JSON is part of the script key, so an identical object registers only once while
            // each different object gets its own call; single becomes the literal true or false.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "DefaultAdd" + jsonStr, string.Format(script, AddDefualtJsonClick, jsonStr, single.ToString().ToLower()), true);
        }
        protected virtual void AddDefaultObject(object entity, LightPowerGridView grid, bool single = true)
        {
            // Serializes the entity by its runtime type; a null entity throws on GetType.
            string jsonStr = grid.GetJsonString(entity, entity.GetType());
            string script = "{0}({1},{2});";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "DefaultAdd" + jsonStr, string.Format(script, AddDefualtJsonClick, jsonStr, single.ToString().ToLower()), true);
        }
        #endregion

        #region jSelect
        public string KeyWord { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        /// <summary>
        /// Builds autocomplete JSON from GetJsonDataTable(term), using at most the first ten rows.
        /// In each row, column 0 is keyed id and column 1 is keyed name. Later columns are keyed by
        /// column name when showName is exactly "True", and by att plus the column index otherwise.
        /// For example, with showName "False" and columns Code, Title, Dept, a row gives
        /// {"id":"7","name":"X","att2":"Sales"}.
        /// </summary>
        protected string GetJsonStr(string term, string showName)
        {
            DataTable jsonDatas = this.GetJsonDataTable(term);
            // A null or empty table yields an empty string, not an empty JSON array.
            if (jsonDatas == null)
                return string.Empty;
            var rows = new List<Dictionary<string, string>>();
            if (jsonDatas.Rows.Count == 0)
                return string.Empty;
            for (int i = 0; i < 10 && i < jsonDatas.Rows.Count; i++)
            {
                DataRow dr = jsonDatas.Rows[i];

                Dictionary<string, string> row = new Dictionary<string, string>();
                for (int cell = 0; cell < jsonDatas.Columns.Count; cell++)
                {
                    DataColumn col = jsonDatas.Columns[cell];
                    string cellValue = string.Empty;
                    // DateTime values are turned into text, parsed back under the current culture
                    // and formatted yyyy-MM-dd, and DBNull leaves them empty. Other columns go
                    // through Convert.ToString, which also turns DBNull into an empty string.
                    if (col.DataType == typeof(DateTime))
                    {
                        if (dr[cell] != System.DBNull.Value)
                            cellValue = DateTime.Parse(Convert.ToString(dr[cell])).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        cellValue = Convert.ToString(dr[cell]);
                    }
                    if (cell == 0)
                    {
                        row.Add(ParamObjectIdFlag, cellValue);
                    }
                    else if (cell == 1)
                    {
                        row.Add(ParamObjectNameFlag, cellValue);
                    }
                    else if (showName == "True")
                    {
                        // A later column literally named id or name collides with the keys added
                        // above, and Add throws ArgumentException.
                        row.Add(col.ColumnName, cellValue);
                    }
                    else
                    {
                        row.Add(ParamObjectAttributeFlag + cell, cellValue);
                    }
                }
                rows.Add(row);
            }
            var serializer = new JavaScriptSerializer();
            return serializer.Serialize(rows);
        }
        /// <summary>
        /// Returns null by default, which makes GetJsonStr return an empty string; selectors that
        /// offer autocomplete override it.
        /// </summary>
        protected virtual DataTable GetJsonDataTable(string term)
        {

            return null;
        }

        #endregion

        #region 选择器XML参数设置
        /// <summary>
        /// 选择器输入输出xml
        /// </summary>
        public class SelectorParameter
        {
            /// <summary>
            /// One selected object read from the XML: the id and name attributes, plus every
            /// att-prefixed attribute keyed by its full name.
            /// </summary>
            public struct ParamObject
            {
                public string id;
                public string name;
                public Dictionary<string, string> ExtendAttributes;
            }

            public List<ParamObject> ObjectList { get; set; }
            /// <summary>
            /// 参数
            /// </summary>
            public XmlDocument Parameter { get; set; }

            public SelectorParameter()
            {
                // Both start empty; LoadParameter fills them.
                Parameter = new XmlDocument();
                ObjectList = new List<ParamObject>();
            }
            /// <summary>
            /// 构建输出XML
            /// </summary>
            /// <param name="objsList">参数，列表表示一个选择器对象，其中列表的第一个和第二个元素为id和name其他的为扩展属性</param>
            /// <returns></returns>
            public static string BuildSelectorOutputParam(List<List<string>> objsList)
            {

                // Each inner list becomes one o element, with index 0 as id, index 1 as name and
                // each index i from 2 up as att plus i. For example, [["1","A","x"]] gives
                // <root><o id="1" name="A" att2="x" /></root>. A one-entry list gets only id, and
                // an empty outer list gives <root></root>.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ParamXmlRoot);
                foreach (List<string> objFields in objsList)
                {
                    XmlElement obj = doc.CreateElement(ParamObjectFlag);
                    int i = 0;
                    foreach (string field in objFields)
                    {
                        XmlAttribute attr = null;
                        if (i == 0)
                        {
                            attr = doc.CreateAttribute(ParamObjectIdFlag);
                            attr.Value = field;
                        }
                        else if (i == 1)
                        {
                            attr = doc.CreateAttribute(ParamObjectNameFlag);
                            attr.Value = field;
                        }
                        else
                        {
                            attr = doc.CreateAttribute(ParamObjectAttributeFlag + i.ToString());
                            attr.Value = field;
                        }
                        obj.Attributes.Append(attr);
                        i++;
                    }
                    doc.DocumentElement.AppendChild(obj);
                }
                return doc.InnerXml;
            }
            /// <summary>
            /// 加载参数
            /// </summary>
            /// <param name="xml"></param>
            public void LoadParameter(string xml)
            {
                // LoadXml replaces Parameter, but ObjectList is only appended to, so a second call
                // on the same instance keeps the earlier objects. Every o element must carry id
                // and name; otherwise the attribute lookup returns null and .Value throws
                // NullReferenceException.
                Parameter.LoadXml(xml);
                XmlNodeList NodeList = Parameter.SelectNodes("//" + BaseSelectorPage.ParamObjectFlag);
                foreach (XmlNode node in NodeList)
                {
                    ParamObject objectInfo = new ParamObject();
                    objectInfo.id = node.Attributes[ParamObjectIdFlag].Value;
                    objectInfo.name = node.Attributes[ParamObjectNameFlag].Value;
                    int i = 0;
                    objectInfo.ExtendAttributes = new Dictionary<string, string>(node.Attributes.Count - 2);
                    if (node.Attributes.Count > 2)
                    {
                        foreach (XmlAttribute att in node.Attributes)
                        {
                            // Keeps every attribute whose name starts with att, for example att2
                            // or att5, and skips id, name and any others.
                            if (att.Name.IndexOf(BaseSelectorPage.ParamObjectAttributeFlag) == 0)
                            {
                                objectInfo.ExtendAttributes.Add(att.Name, att.Value);
                                i++;
                            }
                        }
                    }
                    ObjectList.Add(objectInfo);

                }
            }
            /// <summary>
            /// 修剪对象的扩展属性
            /// </summary>
            /// <param name="getFlag">是否获取值修剪，什么标记成什么</param>
            /// <returns></returns>
            public XmlDocument TrimExtendAttributes(bool getFlag)
            {
                // Builds a new document from Parameter, so LoadParameter or a Parameter assignment
                // must come first. Each o element gets only id and then name. When getFlag is
                // true, it also copies att2 if present, and otherwise whatever attribute sits
                // third in the source. For example, <o name="A" id="1" att5="z"/> gives <o id="1"
                // name="A" att5="z"/>.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(ParamXmlRoot);
                XmlNodeList NodeList = Parameter.SelectNodes("//" + BaseSelectorPage.ParamObjectFlag);
                foreach (XmlNode node in NodeList)
                {
                    XmlElement newNode = doc.CreateElement(ParamObjectFlag);
                    XmlAttribute name = doc.CreateAttribute(ParamObjectNameFlag);
                    XmlAttribute id = doc.CreateAttribute(ParamObjectIdFlag);
                    name.Value = node.Attributes[ParamObjectNameFlag].Value;
                    id.Value = node.Attributes[ParamObjectIdFlag].Value;
                    newNode.Attributes.Append(id);
                    newNode.Attributes.Append(name);
                    if (getFlag)
                    {
                        XmlAttribute sel = null;
                        if (node.Attributes[ParamObjectAttributeFlagFlag] != null)
                        {
                            sel = doc.CreateAttribute(ParamObjectAttributeFlagFlag);
                            sel.Value = node.Attributes[ParamObjectAttributeFlagFlag].Value;
                        }
                        else if (node.Attributes.Count > 2)
                        {
                            sel = doc.CreateAttribute(node.Attributes[2].Name);
                            sel.Value = node.Attributes[2].Value;
                        }
                        if (sel != null)
                            newNode.Attributes.Append(sel);
                    }
                    doc.DocumentElement.AppendChild(newNode);
                }
                return doc;
            }
        }

        /// <summary>
        /// Element and attribute names shared by every builder and parser of the selector XML. att2
        /// is the attribute TrimExtendAttributes prefers, and ParamXmlRoot is the empty root each
        /// built document starts from.
        /// </summary>
        public const string ParamObjectFlag = "o";
        public const string ParamObjectIdFlag = "id";
        public const string ParamObjectNameFlag = "name";
        public const string ParamObjectAttributeFlag = "att";
        public const string ParamObjectAttributeFlagFlag = "att2";
        public const string ParamXmlRoot = "<root></root>";

        #endregion

        #region SelectorInterface
        /// <summary>
        /// 数据界面对象
        /// </summary>
        public class SelectorAppData
        {
            public SelectorAppData()
            {
                // Both field lists start empty rather than null, so callers can add to them
                // directly; the other properties stay null until set.
                this.TitleFields = new List<string>();
                this.ContentFields = new List<string>();
            }

            public DataTable Data { get; set; }

            public string IdField { get; set; }

            public string NameField { get; set; }

            public string TitleFormat { get; set; }

            public List<string> TitleFields { get; set; }

            public string ContentFormat { get; set; }

            public List<string> ContentFields { get; set; }
        }

        public virtual SelectorAppData GetSelectorAppData()
        {
            // Returns null by default; selectors that provide this data override it.
            return null;
        }
        #endregion
    }

}
