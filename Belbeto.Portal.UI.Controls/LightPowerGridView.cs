/*
 * Extends GridView with its own paging, sorting, export and client-script features. PagingData
 * either builds a ROW_NUMBER page query from TableNames, ColumnNames, SqlWhere, OrderColumn and
 * GroupBy for SQL Server, Oracle or MySQL, or, when UseDefaultDataSource is set, counts and
 * optionally sorts a caller-supplied DataSource; it then binds. The pager built by CreatePagerRow
 * raises First, Pre, Next, Last and GoTo commands. OnRowCommand turns these into a new
 * PowerPageIndex and then calls PagingData or the page or user-control method named in
 * BindGridViewMethod, through reflection. Export clicks set ExportingExcel or ExportingWord and
 * rebind; PagingData then brackets the bind with BeginExport and EndExport, which render the grid
 * into an xlsx or docx download. Query settings and page counters persist through a custom
 * view-state array; display options persist through ViewState keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Web.UI.HtmlControls;
using System.Web.Script.Serialization;
using System.Collections;
using System.Web;
using System.IO;
using Belbeto.Framework;
using Belbeto.SqlDialect;

using System.Data.Common;
using System.Data;
using System.Data.OracleClient;


using Belbeto.Portal;
using System.Globalization;
namespace Belbeto.Portal.UI.Controls
{
    /// <summary>
    /// GirdView的使用说明如下：
    /// 如果用AJAX找到了该控件，则:
    ///  1.建议直接在该控件外添加UpdatePanel；
    ///  2.如果要直接在该控件上添加Trigger，那么，请加上参数"IncludeLightPowerGridViewControls",例如：
    ///<Triggers>
    ///     <asp:AsyncPostBackTrigger ControlID="p$lt$MemoPanel$StepMemoListCtrl$StepMemoList$GridView1$BtnWord$" EventName="Click" />
    ///                 </Triggers>
    ///    3.该控件内能触发PostBack的按钮：多数在后台方法中处理，但导出的两个按钮要优先Response.End()，因此需要带上参数；
    /// </summary>
    [ToolboxData("<{0}:LightPowerGridView runat=server></{0}:LightPowerGridView>")]
    [System.Drawing.ToolboxBitmap(typeof(LightPowerGridView), "Resources.logo.bmp")]
    [DefaultProperty("TableNames")]
    public class LightPowerGridView : GridView
    {
        private const string ROW_CLIENT_CLICK_FUNCNAME = "autoUpdateRowClick";
        /// <summary>
        /// This attribute on each data row holds the row's first data key; CheckedValue reads it
        /// back to filter the checked keys.
        /// </summary>
        private const string ROWIDFLAG = "rowId";
        /// <summary>
        /// Static, so it is shared by every grid in the application; when true, PagingData warns
        /// about bound data sources larger than MaxCount.
        /// </summary>
        public static bool IsCheckCount;
        /// <summary>
        /// CSS class given to the image buttons in the pager.
        /// </summary>
        protected const string BtnCss = "btn-img-p";
        /// <summary>
        /// ID of the stylesheet link that SetFrozen adds to the page header; checking this ID keeps
        /// the link from being added twice.
        /// </summary>
        protected const string superTableCss = "superTable_css";
        /// <summary>
        /// Created in OnInit only when ShowReport is true; otherwise it stays null.
        /// </summary>
        public FlotChart FlotChart;

        public LightPowerGridView()
        {
            // GetHashCode on this int-based enum yields its value, so the default page size is 15.
            PageSize = PageSizeFlag.P_15.GetHashCode();
            AutoGenerateColumns = false;
            PagerStyle.HorizontalAlign = HorizontalAlign.Right;
            EmptyDataText = "没有要查找的数据";
            GridLines = GridLines.None;
            // A cell spacing of -1 leaves the attribute unset in the rendered table.
            CellSpacing = -1;
            CellPadding = 0;
        }

        /// <summary>
        /// Number of pages, computed by PagingData as RecordsCount divided by PageSize and rounded
        /// up. It is kept across postbacks in the custom view-state array.
        /// </summary>
        public int PowerPageCount
        {
            get;
            set;
        }
        /// <summary>
        /// Zero-based page index of this control's own pager, kept apart from GridView.PageIndex;
        /// it is copied into PageIndex only on the UseDefaultDataSource path.
        /// </summary>
        public int PowerPageIndex
        {
            get;
            set;
        }
        /// <summary>
        /// Total record count, from the COUNT query or from the bound source's size. BeginExport
        /// uses it as the page size, so an export fetches every row.
        /// </summary>
        public int RecordsCount
        {
            get;
            set;
        }

        /// <summary>
        /// These values serve both as the default page size and as the options in the page-size
        /// drop-down.
        /// </summary>
        public enum PageSizeFlag
        {
            P_10 = 10,
            P_15 = 15,
            P_20 = 20,
            P_30 = 30,
            P_50 = 50,
            P_100 = 100,
            P_200 = 200,
            P_500 = 500,
            P_1000 = 1000
        }


        #region 增加用于构建grid查询的字段，用于改进导出数据功能

        /// <summary>
        /// 查询的表，以逗号(,)分隔
        /// </summary>
        [Category("自定义类别"), Description("查询的表，以逗号(,)分隔")]
        public string TableNames
        {
            // Placed verbatim after FROM in the page query and in the count query.
            get;
            set;
        }


        /// <summary>
        /// When true, OnPreRender registers the embedded scripts and Render registers the startup
        /// call that activates them.
        /// </summary>
        [Category("自定义类别"), Description("是否自动更新数据")]
        public bool AutoUpdateData
        {
            get;
            set;
        }

        /// <summary>
        /// Written into the client script as $.autoUpdateGrid.updatePostMethod.
        /// </summary>
        [Category("自定义类别"), Description("自动更新行数据的后台方法名")]
        public string AutoUpdateMethod
        {
            get;
            set;
        }

        /// <summary>
        /// Written into the client script as ascxUri, and only when it is not empty.
        /// </summary>
        [Category("用户控件Uri"), Description("自动更新行数据的后台方法名")]
        public string AscxUri
        {
            get;
            set;
        }
        /// <summary>
        /// 要查询的列
        /// </summary>
        [Category("自定义类别"), Description("要查询的列")]
        public string ColumnNames
        {
            // Placed verbatim as the select list, ahead of the ROW_NUMBER column.
            get;
            set;
        }

        /// <summary>
        /// 查询条件字符串
        /// </summary>
        [Category("自定义类别"), Description("查询条件字符串")]
        public string SqlWhere
        {
            // Inserted right after the table list with nothing in front of it, so a non-empty
            // value has to bring its own keyword, such as WHERE.
            get;
            set;
        }

        /// <summary>
        /// 分页用的排序字段
        /// </summary>
        [Category("自定义类别"), Description("分页用的排序字段")]
        public string OrderColumn
        {
            // The ORDER BY of ROW_NUMBER, and the only text after Order By, so it must be
            // non-empty when a query is built. A sort sets it from SortField.
            get;
            set;
        }

        /// <summary>
        /// Appended after SqlWhere. When set, the count query returns one row per group, and
        /// RecordsCount becomes the number of those rows.
        /// </summary>
        public string GroupBy
        {
            get;
            set;
        }

        #endregion


        /// <summary>
        /// 设置是否显示页码行
        /// </summary>
        [Category("自定义类别"), Description("设置是否显示页码行")]
        [Bindable(true), DefaultValue(true)]
        public bool ShowPager
        {
            // Defaults to true when nothing is stored. When false, OnPreRender builds no pager row
            // and OnRowCreated adds no hidden export buttons.
            get
            {
                if (ViewState["ShowPager"] != null)
                {
                    return (bool)ViewState["ShowPager"];
                }
                else return true;
            }
            set
            {
                ViewState["ShowPager"] = value;
            }
        }

        /// <summary>
        /// 设置是否显示导出按钮
        /// </summary>
        [Category("自定义类别"), Description("设置是否显示导出按钮")]
        [Bindable(true), DefaultValue(false)]
        public bool ShowExport
        {
            // A plain property that survives postbacks through slot 8 of the custom view-state
            // array. It turns on both the Excel and the Word export buttons.
            get;
            set;
        }

        /// <summary>
        /// 设置是否显示导出Excel按钮
        /// </summary>
        [Category("自定义类别"), Description("设置是否显示导出Excel按钮")]
        [Bindable(true), DefaultValue(false)]
        public bool ShowExportExcel
        {
            // Saved in slot 12 of the custom view-state array; shows only the Excel button.
            get;
            set;
        }

        /// <summary>
        /// 设置是否显示导出Word按钮
        /// </summary>
        [Category("自定义类别"), Description("设置是否显示导出Word按钮")]
        [Bindable(true), DefaultValue(false)]
        public bool ShowExportWord
        {
            // Saved in slot 13 of the custom view-state array; shows only the Word button.
            get;
            set;
        }

        /// <summary>
        /// 设置是否显示报表按钮
        /// </summary>
        [Category("自定义类别"), Description("设置是否显示报表按钮")]
        [DefaultValue(false)]
        public bool ShowReport
        {
            // Not saved in view state and read during OnInit, so it has to be set in markup for
            // the chart to be created.
            get;
            set;
        }

        /// <summary>
        /// 设置是否触发双击获取Json对象
        /// </summary>
        [Category("自定义类别"), Description("设置是否触发双击获取Json对象")]
        [DefaultValue(false)]
        public bool BindJsonClick
        {
            // When true, OnRowDataBound calls BuildJsonRow for every data row.
            get;
            set;
        }


        /// <summary>
        /// 设置是否悬浮时显示ToolTip
        /// </summary>
        [Category("自定义类别"), Description("设置是否悬浮时显示ToolTip")]
        [DefaultValue(false)]
        public bool BindJsonToolTip
        {
            get;
            set;
        }

        /// <summary>
        /// 设置是否用默认数据源
        /// </summary>
        [Category("自定义类别"), Description("设置是否用默认数据源")]
        
        [Bindable(true), DefaultValue(false)]
        public virtual bool UseDefaultDataSource
        {
            // Selects PagingData's branch: query building when false, counting and sorting the
            // assigned DataSource when true. Saved in slot 10.
            get;
            set;
        }

        /// <summary>
        /// Defaults to true; the drop-down also needs AllowPaging.
        /// </summary>
        public bool ShowPageSizeChange
        {
            get
            {
                if (ViewState["ShowPageSizeChange"] == null)
                {
                    return true;
                }
                else return Convert.ToBoolean(ViewState["ShowPageSizeChange"]);
            }
            set
            {
                ViewState["ShowPageSizeChange"] = value;
            }
        }

        /// <summary>
        /// Overridable; a tree grid returns true here to skip the MaxCount warning.
        /// </summary>
        virtual protected bool IsTreeGrid
        {
            get {
                return false;
            }
        }

        /// <summary>
        /// The cut keeps length minus one characters and adds "...".
        /// </summary>
        public string GetSubString(object content, int length)
        {
            string substring = content.ToString();
            // Example: "abcdefgh" with length 5 gives "abcd..."; a string of 5 or fewer characters
            // is returned as is.
            if (substring.Length > length) substring = substring.Substring(0, length - 1) + "...";

            return substring;
        }

        /// <summary>
        /// Computed once and cached in ViewState. The matching property type is also cached as
        /// DataSourceType for BuildJsonRow.
        /// </summary>
        public bool IsDataEntity
        {
            get
            {
                // Only an uncached value with a DataSource present triggers the check; later calls
                // read the cached flag.
                if (ViewState["IsDataEntity"] == null && this.DataSource != null)
                {
                    ViewState["IsDataEntity"] = false;
                    if (this.DataSource is ICollection)
                    {
                        // The reflection runs over the properties of the data source's own type,
                        // not its items. It keeps those whose type's direct base class is named
                        // baseentity, compared without case.
                        List<PropertyInfo> propertyInfoList = this.DataSource.GetType().GetProperties().Where(p => p.PropertyType.BaseType != null && p.PropertyType.BaseType.Name.ToLower() == "baseentity").ToList();
                        if (propertyInfoList.Count > 0)
                        {
                            ViewState["IsDataEntity"] = true;
                            ViewState["DataSourceType"] = propertyInfoList[0].PropertyType;
                        }
                    }

                }
                // The value comes from the cache, whichever branch set it.
                return (bool)ViewState["IsDataEntity"];
            }
        }

        #region 修改表格排序方式

        /// <summary>
        /// Set true by OnSorting. It makes PagingData sort DataSet, DataTable and DataView sources
        /// in memory.
        /// </summary>
        public bool IsSort
        {
            get
            {
                if (ViewState["IsSort"] != null)
                {
                    return (bool)ViewState["IsSort"];
                }
                else return false;
            }
            set
            {
                ViewState["IsSort"] = value;
            }
        }

        /// <summary>
        /// 获得或者设置排序字段。
        /// </summary>
        [Category("自定义类别"), Description("获得或者设置排序字段。")]
        [Bindable(true), DefaultValue("")]
        public string SortField
        {
            // OnSorting stores the value in lower case, under the key SortKeyField.
            get
            {
                return Convert.ToString(ViewState["SortKeyField"]);
            }
            set
            {
                ViewState["SortKeyField"] = value;
            }
        }

        /// <summary>
        /// Returns SortField with its direction reversed. Examples: "name" gives "name desc", "name
        /// desc" gives "name asc", and "a asc, b desc" gives "a desc, b asc".
        /// </summary>
        string SortFieldDESC
        {
            get
            {
                string _SortField = SortField;
                // The test looks for "asc" at any position after the first character, which makes
                // mixed lists go through the placeholder swap.
                if (SortField.ToLower().IndexOf("asc") >= 1)
                {
                    // " asc" is parked as "###" so that the next step's " desc" to " asc" swap
                    // cannot flip it back.
                    _SortField = SortField.ToLower().Replace(" asc", "###");
                    _SortField = _SortField.Replace(" desc", " asc");
                    _SortField = _SortField.Replace("###", " desc");
                }
                else
                {
                    if (SortField.ToLower().IndexOf(" desc") == -1)
                    {
                        // A field with no direction counts as ascending, so its reverse adds "
                        // desc".
                        _SortField = SortField.ToLower() + " desc";
                    }
                    else
                    {
                        _SortField = SortField.ToLower().Replace(" desc", " asc");
                    }

                }
                return _SortField;
            }
        }

        /// <summary>
        /// 获得或者设置是否已升序显示。
        /// </summary>
        [Category("自定义类别"), Description("获得或者设置是否已升序显示。")]
        [Bindable(true), DefaultValue(true)]
        public bool IsSortAscending
        {
            // Defaults to true. OnSorting flips it when the same field is sorted again and resets
            // it for a new field.
            get
            {
                if (ViewState["IsSortAscending"] != null)
                {
                    return (bool)ViewState["IsSortAscending"];
                }
                else return true;
            }
            set
            {
                ViewState["IsSortAscending"] = value;
            }
        }
        #endregion

        #region 修改导出数据功能 导出数据文件名

        /// <summary>
        /// 导出文件名称
        /// </summary>
        [Description("导出文件名称")]
        public string ExportFileName
        {
            // An empty value makes BeginExport use the current date, as yyyy-MM-dd, as the file
            // name.
            get
            {
                return Convert.ToString(ViewState["ExportFileName"]);
            }
            set
            {
                ViewState["ExportFileName"] = value;
            }
        }

        /// <summary>
        /// 导出文件内容标题
        /// </summary>
        [Description("导出文件内容标题")]
        public string ExportContentTitle
        {
            // Passed to the Excel or Word helper as its only title.
            get
            {
                return Convert.ToString(ViewState["ExportContentTitle"]);
            }
            set
            {
                ViewState["ExportContentTitle"] = value;
            }
        }
        #endregion

        #region 增加冻结功能

        /// <summary>
        /// The stored value is parsed back from its string form; when true, OnPreRender calls
        /// SetFrozen.
        /// </summary>
        public bool AllowFrozing
        {
            get
            {
                if (ViewState["AllowFrozing"] == null) return false;
                else return bool.Parse(Convert.ToString(ViewState["AllowFrozing"]));
            }
            set
            {
                ViewState["AllowFrozing"] = value;
            }
        }

        /// <summary>
        /// 冻结列数,默认为0
        /// </summary>
        [Description("冻结列数,默认为0")]
        public int FrozenColNum
        {
            // Sent to the client as fixedCols.
            get
            {
                if (ViewState["FrozenColNum"] == null) return 0;
                else return int.Parse(Convert.ToString(ViewState["FrozenColNum"]));
            }
            set
            {
                ViewState["FrozenColNum"] = value;
            }
        }

        /// <summary>
        /// 冻结行数,默认为1；用于重写表头情况下指定冻结的表头行数
        /// </summary>
        [Description("冻结行数,默认为1；用于重写表头情况下指定冻结的表头行数；add by dev01 180330")]
        public int FrozenRowNum
        {
            // The default of 1 makes SetFrozen count the leading visible header rows itself; any
            // other value is sent as given.
            get
            {
                if (ViewState["FrozenRowNum"] == null) return 1;
                else return int.Parse(Convert.ToString(ViewState["FrozenRowNum"]));
            }
            set
            {
                ViewState["FrozenRowNum"] = value;
            }
        }

        /// <summary>
        /// 冻结宽度,默认为auto
        /// </summary>
        [Description("冻结宽度,默认为auto")]
        public string FrozenWidth
        {
            // Sent quoted to the client script, so CSS values such as "600px" work.
            get
            {
                if (ViewState["FrozenWidth"] == null) return "auto";
                else return Convert.ToString(ViewState["FrozenWidth"]);
            }
            set
            {
                ViewState["FrozenWidth"] = value;
            }
        }

        /// <summary>
        /// 冻结高度,默认为auto
        /// </summary>
        [Description("冻结高度,默认为auto")]
        public string FrozenHeight
        {
            // Sent quoted to the client script, like FrozenWidth.
            get
            {
                if (ViewState["FrozenHeight"] == null) return "auto";
                else return Convert.ToString(ViewState["FrozenHeight"]);
            }
            set
            {
                ViewState["FrozenHeight"] = value;
            }
        }
        #endregion

        #region 没有数据时，依然显示表头

        /// <summary>
        /// 没有数据时是否显示表头,默认为true
        /// </summary>
        [Description("没有数据时是否显示表头,默认为true")]
        public bool ShowEmptyDataHeader
        {
            // When true and no EmptyDataTemplate is set, OnRowCreated builds a header row for an
            // empty grid.
            get
            {
                if (ViewState["ShowEmptyDataHeader"] == null) return true;
                else return (bool)ViewState["ShowEmptyDataHeader"];
            }
            set
            {
                ViewState["ShowEmptyDataHeader"] = value;
            }
        }
        #endregion

        #region 用绑定方法触发表格数据绑定

        /// <summary>
        /// 后台绑定数据的方法名称
        /// </summary>
        [Description("后台绑定数据的方法名称")]
        public string BindGridViewMethod
        {
            // Stored under the key GridViewMethod. A value such as "UserControl.BindData" calls
            // BindData on the nearest user control above the grid. Any other value names a method
            // on the page. The method must be public, non-static and take no arguments.
            get
            {
                return Convert.ToString(ViewState["GridViewMethod"]);
            }
            set
            {
                ViewState["GridViewMethod"] = value;
            }
        }
        #endregion

        #region 进度图报表

        /// <summary>
        /// 报表方法名
        /// </summary>
        protected string FlotExe
        {
            // Caches the chart's generated script in ViewState, so postbacks can reuse it without
            // regenerating the report.
            get
            {
                string str = (string)ViewState["flotExe"];
                return str == null ? string.Empty : str;
            }
            set
            {
                ViewState["flotExe"] = value;
            }
        }

        /// <summary>
        /// 构建报表
        /// </summary>
        protected void BuildFlotChart(ImageButton btn)
        {
            // The chart is added once per control tree. The first request, or an empty cache,
            // generates the report and stores its script; later postbacks put the cached script
            // back.
            if (!this.Controls.Contains(FlotChart))
            {
                this.Controls.Add(FlotChart);
                if (!Page.IsPostBack || FlotExe == string.Empty)
                {
                    FlotChart.GenerateReport();
                    FlotExe = FlotChart.ScriptExe;
                }
                else
                {
                    FlotChart.ScriptExe = FlotExe;
                }
                // The click runs the chart's client function and returns false, so no postback
                // happens.
                btn.OnClientClick = FlotChart.FlotExeFunction + "();return false;";
            }
        }
        #endregion

        #region 添加双击获取Json数据，双击触发js事件

        /// <summary>
        /// 点击时触发的前台方法
        /// </summary>
        [Category("自定义类别"), Description("点击时触发的前台方法")]
        public string OnJsonClick
        {
            // Client function called with the row's JSON. When null, ClientJsonFunction is used.
            get;
            set;
        }
        /// <summary>
        /// 客户端的Json映射方法，注意字段区分大小写
        /// </summary>
        public string ClientJsonFunction
        {
            // Example: a ClientID of "p_Grid1" gives "p_Grid1_RowClick".
            get { return this.ClientID + "_RowClick"; }
        }
        /// <summary>
        /// This is the row attribute name the handler goes into; "onclick" turns it into a single
        /// click.
        /// </summary>
        string jsonClickMode = "ondblclick";
        /// <summary>
        /// 点击的模式:双击或单击,默认为双击
        /// </summary>
        [Category("自定义类别"), Description("点击的模式:双击或单击,默认为双击")]
        public string JsonClickMode
        {
            get
            {
                return jsonClickMode;
            }
            set
            {
                jsonClickMode = value;
            }
        }

        /// <summary>
        /// Created on first use and reused by every JSON method of this instance.
        /// </summary>
        JavaScriptSerializer jsonSer = null;
        
        protected  JavaScriptSerializer JsonSerializer
        {
            get {
                if (jsonSer == null)
                {
                    jsonSer = new JavaScriptSerializer();
                }
                return jsonSer;
            }
        }

        /// <summary>
        /// An unset value reads as false, so rows serialise as value arrays unless column names are
        /// asked for.
        /// </summary>
        public bool ShowJsonRowColName
        {
            get
            {
                return Convert.ToBoolean(ViewState["JsonColName"]);
            }
            set
            {
                ViewState["JsonColName"] = value;
            }
        }
        protected void BuildJsonRow(GridViewRow row)
        {
            string jsonStr = string.Empty;
            Type dataType = row.DataItem.GetType();
            // Entity rows use the type cached by IsDataEntity. All other rows are treated as
            // DataRowView items.
            if (IsDataEntity)
            {
                jsonStr = GetJsonString(row.DataItem,(Type)ViewState["DataSourceType"]);
            }
            else
            {
                System.Data.DataRowView drv = row.DataItem as System.Data.DataRowView;
                jsonStr = GetJsonString(drv);
            }
            // An explicit OnJsonClick overrides the generated function name.
            string client= OnJsonClick==null ? ClientJsonFunction:OnJsonClick;
            // Example: ondblclick="p_Grid1_RowClick({...});" with the row's JSON as the argument.
            row.Attributes.Add(JsonClickMode, string.Format("{0}({1});",client, jsonStr));
        }

        public string GetJsonString(System.Data.DataRowView drv)
        {
            // With column names, the converter turns the row into an object keyed by column name
            // with string values.
            if (ShowJsonRowColName)
            {
                DataRowViewConverter converter = new DataRowViewConverter();
                this.JsonSerializer.RegisterConverters(new List<JavaScriptConverter>() { converter });
                return this.JsonSerializer.Serialize(drv);
            }
            else
            {
                // ItemArray gives a new array, so replacing dates in it leaves the row unchanged.
                object[] objAry = drv.Row.ItemArray;
                for (int i = 0; i < objAry.Length; i++)
                {
                    if (objAry[i] is System.DateTime)
                    {
                        // The value is re-parsed from its text and written as yyyy-MM-dd, which
                        // drops the time of day.
                        System.DateTime datetemp = System.DateTime.Parse(objAry[i].ToString());
                        objAry[i] = datetemp.ToString("yyyy-MM-dd");
                    }
                }
                // Without names, the JSON is a plain array in column order, for example
                // [5,"Alice","2020-01-02"].
                return this.JsonSerializer.Serialize(objAry);
            }
        }

        public string GetJsonString(object entity,Type type)
        { 
            // Entries go in a fixed order: keys first, then the BizId and Label properties, then
            // every other property, all as strings.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            IEnumerable<PropertyInfo> propertyInfos = SqlMapperExtensions.TypePropertiesCache(type);
            IEnumerable<PropertyInfo> bizPropertyInfos = SqlMapperExtensions.BizPropertiesCache(type);
            IEnumerable<PropertyInfo> keyPropertyInfos = SqlMapperExtensions.KeyPropertiesCache(type);


            Dictionary<string, string> bizPorpertyInfoName = new Dictionary<string, string>();
            // At least one property must be marked as a key.
            if (keyPropertyInfos.Count() == 0)
            {
                throw new ArgumentException("Entity must have at least one [Key] property");
            }
            if (keyPropertyInfos.Count() == 1)
            {
                // A single key is written under its own property name.
                dic.Add(keyPropertyInfos.ElementAt(0).Name, Convert.ToString(keyPropertyInfos.ElementAt(0).GetValue(entity,null)));
            }
            else
            {
                //处理复合键时的json生成
                Dictionary<string, string> dictForJson = new Dictionary<string, string>();
                foreach (PropertyInfo pi in keyPropertyInfos)
                {
                    dictForJson.Add(pi.Name,Convert.ToString( pi.GetValue(entity, null))); 
                }
                // Composite keys are nested as a JSON string under DataKey. Example: OrderId 5 and
                // LineNo 2 give DataKey "{\"OrderId\":\"5\",\"LineNo\":\"2\"}".
                string dictForJsonString = JsonSerializer.Serialize(dictForJson);
                dic.Add("DataKey", dictForJsonString);
            }
            
            if (bizPropertyInfos.Count() == 0)
            {
                throw new ArgumentException("Entity must have at least two [BizLabel] property");
            }
            foreach (PropertyInfo pi in bizPropertyInfos)
            {
                // Each business property must carry exactly one BizLabelAttribute. Its Name maps
                // to the property name, and a repeated Name makes Add throw.
                BizLabelAttribute attribute = pi.GetCustomAttributes(false).Where(p => p.GetType() == typeof(BizLabelAttribute)).SingleOrDefault() as BizLabelAttribute;
                if (attribute == null)
                {
                    throw new ArgumentException("Entity must have at least two [BizLabelAttribute] property");
                }
                bizPorpertyInfoName.Add(attribute.Name, pi.Name);
            }

            string bizName = string.Empty;
            // The type needs business properties labelled BizId and Label. These must not also be
            // key properties, since adding a name twice throws.
            bizPorpertyInfoName.TryGetValue(LabelName.BizId.ToString(), out bizName);
            PropertyInfo propertyBizId = propertyInfos.Where(p => p.Name == bizName).FirstOrDefault();
            dic.Add(propertyBizId.Name, Convert.ToString(propertyBizId.GetValue(entity,null)));
            bizPorpertyInfoName.TryGetValue(LabelName.Label.ToString(), out bizName);
            PropertyInfo propertyLabel = propertyInfos.Where(p => p.Name == bizName).FirstOrDefault();
            dic.Add(propertyLabel.Name, Convert.ToString(propertyLabel.GetValue(entity,null)));
            //将剩余的属性追加
            foreach(PropertyInfo pi in propertyInfos)
            {
                // Properties already written as keys or labels are skipped, so each name appears
                // once.
                if (!dic.ContainsKey(pi.Name))
                {
                    string curValue = Convert.ToString(pi.GetValue(entity, null));
                    // Only properties whose type name is DateTime are reformatted to a date-only
                    // string.
                    if (string.Compare(pi.PropertyType.Name, "datetime", true) == 0)
                    {
                        curValue = System.DateTime.Parse(curValue).ToString("yyyy-MM-dd");
                    }

                    dic.Add(pi.Name, curValue);
                }
            }
            
            return JsonSerializer.Serialize(dic);
        }

        /// <summary>
        /// Serialises a DataRowView into a map from column name to string value. Deserialize is not
        /// supported and returns null.
        /// </summary>
        private class DataRowViewConverter : JavaScriptConverter
        {
            public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
            {
                return null;
            }

            public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                System.Data.DataRowView drv = obj as System.Data.DataRowView;
                object[] drObj = obj as object[];
                // Every column of the underlying table is written, whatever columns the grid
                // shows.
                foreach (System.Data.DataColumn c in drv.Row.Table.Columns)
                {
                    dict.Add(c.ColumnName, Convert.ToString(drv[c.ColumnName]));
                }
                return dict;
            }

            public override IEnumerable<Type> SupportedTypes
            {
                get { return new Type[] { typeof(System.Data.DataRowView), typeof(object[]) }; }
            }
        }


        /// <summary>
        /// 判断属性是否允许写
        /// </summary>
        /// <param name="pi"></param>
        /// <returns></returns>
        public static bool IsWriteable(PropertyInfo pi)
        {
            // A property is writeable unless it carries exactly one WriteAttribute whose Write is
            // false.
            object[] attributes = pi.GetCustomAttributes(typeof(WriteAttribute), false);
            if (attributes.Length == 1)
            {
                WriteAttribute write = (WriteAttribute)attributes[0];
                return write.Write;
            }
            return true;
        }


        #endregion


        #region 自定义事件

        /// <summary>
        /// Export, when handled, replaces the default rebind on export clicks, and PageSizeChanged
        /// does the same for size changes. BeforePaging fires only for pager commands.
        /// BeforeExporting fires just before the export render. BeforeBinding fires before
        /// DataBind, CheckPermission after it, and CellBinding for each data cell.
        /// </summary>
        public event EventHandler Export, BeforePaging, PageSizeChanged, BeforeExporting, BeforeBinding, CheckPermission,CellBinding;

        #endregion

        /// <summary>
        /// PagingArgument is the CommandArgument on every pager button; the other values are
        /// command names for callers' own buttons.
        /// </summary>
        public readonly string PagingArgument = "Paging", DeleteCommand = "DeleteData",
                                        EditCommand = "EditData",
                                        ViewCommand = "ViewData";
        /// <summary>
        /// Set by pager commands to let BeforePaging fire. Not persisted, so it is false at the
        /// start of each request.
        /// </summary>
        public bool Paging = false;

        /// <summary>
        /// The export flags live only for the request in which an export button was clicked.
        /// </summary>
        protected bool ExportingExcel = false;
        protected bool ExportingWord = false;
        /// <summary>
        /// These are replaced in OnRowCreated by hidden buttons when paging is off; the visible
        /// pager buttons then post back through them.
        /// </summary>
        private ImageButton btnExportEx = new ImageButton();
        private ImageButton btnExportWo = new ImageButton();

        #region 覆写控件方法

        /// <summary>
        /// 处理导出和分页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExport_Click(object sender, ImageClickEventArgs e)
        {
            // Senders with the ID BtnExcel or ExportExcel export to Excel; any other sender
            // exports to Word.
            ImageButton btn = sender as ImageButton;
            if (btn.ID == "BtnExcel" || btn.ID == "ExportExcel")//根据ID判断当前导出是word还是Excel
                ExportingExcel = true;
            else
                ExportingWord = true;
            // A handled Export event takes over completely; otherwise the grid rebinds itself so
            // that PagingData can wrap the bind in BeginExport and EndExport.
            if (Export != null)
            {
                Export(this, null);
            }
            else
                if (UseDefaultDataSource)
                {
                    // On the default-source path without a bind method, nothing is rebound here.
                    PageIndex = PowerPageIndex;
                    if (!string.IsNullOrEmpty(BindGridViewMethod))
                    {
                        ReflectBindGridView();
                    }

                }
                else PagingData();
        }

       
        /// <summary>
        /// 导出开始
        /// </summary>
        private void BeginExport()
        {
            string ext = null;
            if (ExportingExcel)
                ext = ".xlsx";
            else
                ext = ".docx";
            //设置基础参数
            this.Page.Response.ClearContent();
            // Example: ExportFileName "Orders" for Excel gives "attachment; filename=Orders.xlsx";
            // UrlEncode escapes non-ASCII names.
            string filename = string.IsNullOrEmpty(ExportFileName) ? DateTime.Now.ToString("yyyy-MM-dd") : ExportFileName;
            this.Page.Response.AddHeader("content-disposition", "attachment; filename=" + HttpUtility.UrlEncode(filename) + ext);
            this.Page.Response.ContentEncoding = Encoding.UTF8;
            this.Page.Response.ContentType = "application/octet-stream";
            this.Page.Response.Charset = Encoding.UTF8.WebName;
            // Setting PageSize to the last known record count at index 0 makes the next query or
            // count return every record on one page.
            PageSize = RecordsCount;
            PowerPageIndex = 0;
            // Button columns and the named columns are hidden before the bind, so the export
            // leaves them out.
            ToHideFieldOnExport();
        }
        /// <summary>
        /// 导出结束
        /// </summary>
        private void EndExport()
        {
            // BeforeExporting runs after the bind, so handlers can still adjust the rows before
            // the HTML is taken.
            if (BeforeExporting != null) BeforeExporting(this, null);
            string export = null;
            using (StringWriter sw = new StringWriter())
            {
                HtmlTextWriter hw = new HtmlTextWriter(sw);
                // RenderControl goes through the Render override, so the captured HTML is the
                // wrapping div with the table and its sibling controls.
                this.RenderControl(hw);
                export = sw.ToString();
            }

            //输出Word 或者Excel


            MemoryStream ms = null;
            if (ExportingExcel)
            {
                // The helper turns the rendered HTML into a workbook stream, with
                // ExportContentTitle as its title.
                ms = Belbeto.OpenXmlHelper.ExcelHelper.ExportToExcel(export, new List<string>() { ExportContentTitle });
            }
            else
                ms = Belbeto.OpenXmlHelper.WordHelper.ExportToWord(export, new List<string>() { ExportContentTitle });

            // The stream is disposed once its bytes are written to the response.
            using (ms)
            {
                this.Page.Response.BinaryWrite(ms.ToArray());
            }
            this.Page.Response.Flush();
            // Ending the response stops the rest of the page, so only the file is sent.
            this.Page.Response.End();
        }
        /// <summary>
        /// The StringArrayConverter lets markup give a comma-separated list. The names are matched
        /// case-insensitively against column HeaderText.
        /// </summary>
        [TypeConverterAttribute(typeof(StringArrayConverter))]
        [Description("隐藏列的名称数组，以逗号(,)分隔")]
        //页面传过来的值为逗号（,）分割字段名数组
        public string[] HideFieldOnExport
        {
            get
            {
                return (string[])ViewState["HideFieldOnExport"];
            }
            set
            {
                ViewState["HideFieldOnExport"] = value;
            }
        }

        private void ToHideFieldOnExport()
        {
            //隐藏在导出时不能导出的列
            foreach (DataControlField dc in Columns)
            {
                // ButtonField columns are always hidden for export; hidden columns stay hidden for
                // the rest of the request.
                if (dc is ButtonField) dc.Visible = false;
            }

            //隐藏不想导入Excel的指定列
            if (HideFieldOnExport != null)
            {
                foreach (string sTemp in HideFieldOnExport)
                {
                    foreach (DataControlField dc in Columns)
                    {
                        if (string.Compare(dc.HeaderText, sTemp, true) == 0)
                        {
                            dc.Visible = false;
                        }
                    }
                }
            }
        }
        #region 输入转换

        /// <summary>文本输入->Value</summary>
        /// <param name="m">原始值</param>
        public string ConvertTextBoxToValue(Match m)
        {
            // Usable as a MatchEvaluator. It pulls the value attribute from a matched input tag,
            // and returns an empty string when there is none.
            Regex rxValue = new Regex("value=\"[^\"]+\"", RegexOptions.IgnoreCase);
            string oldValue = m.ToString();
            oldValue = rxValue.Match(oldValue).ToString();
            if (oldValue != string.Empty)
            {
                // Example: value="abc" is 11 characters, so Substring(7, 3) strips value=" and the
                // closing quote, giving abc.
                oldValue = oldValue.Substring(7, oldValue.Length - 8);
            }
            return oldValue;
        }

        /// <summary>文本输入->Value</summary>
        /// <param name="m">原始值</param>
        public string ConvertTextAreaToValue(Match m)
        {
            // Takes the first textarea in the match; stripping its tags leaves the inner text.
            string regexValue = @"<textarea[^>]*>[^<]*</textarea>";
            Regex rxValue = new Regex(regexValue, RegexOptions.ExplicitCapture);
            string oldValue = m.ToString();
            oldValue = rxValue.Match(oldValue).ToString();
            if (oldValue != string.Empty)
            {
                Regex rxClear = new Regex("<[^>]*>", RegexOptions.IgnoreCase);
                oldValue = rxClear.Replace(oldValue, "");
            }
            return oldValue;
        }

        /// <summary>单选->Value</summary>
        /// <param name="m">原始值</param>
        public string ConvertRadioToValue(Match m)
        {
            // Finds the first cell holding a checked radio button; stripping the tags leaves the
            // label and cell text.
            string regexValue = @"<td[^>]*>([^<>]*(<input[^>]*type=""radio""[^>]*checked=""checked""[^>]*>)+(<label[^>]*>[^<>]*</label>)*[^<>]*)</td>";
            Regex rxValue = new Regex(regexValue, RegexOptions.ExplicitCapture);
            string oldValue = m.ToString();
            oldValue = rxValue.Match(oldValue).ToString();
            if (oldValue != string.Empty)
            {
                Regex rxClear = new Regex("<[^>]*>", RegexOptions.IgnoreCase);
                oldValue = rxClear.Replace(oldValue, "");
            }
            return oldValue;
        }

        /// <summary>下拉列表->Value</summary>
        /// <param name="m">原始值</param>
        public string ConvertDDLToValue(Match m)
        {
            // The result is the selected option's display text, not its value attribute.
            string regexValue = @"<option[^>]*selected=""selected""[^>]*>[^<]*</option>";
            Regex rxValue = new Regex(regexValue, RegexOptions.ExplicitCapture);
            string oldValue = m.ToString();
            oldValue = rxValue.Match(oldValue).ToString();
            if (oldValue != string.Empty)
            {
                Regex rxClear = new Regex("<[^>]*>", RegexOptions.IgnoreCase);
                oldValue = rxClear.Replace(oldValue, "");
            }
            return oldValue;
        }





        #endregion
        //报表
        protected override void OnInit(EventArgs e)
        {
            // The chart is created during Init, before view state loads, so ShowReport must
            // already be set at this point.
            base.OnInit(e);
            if (ShowReport)
            {
                FlotChart = new FlotChart();
                FlotChart.ID = "LightFlot";
            }
            
        }
        /// <summary>
        /// The array layout mirrors SaveViewState, with the base state in slot 0 and this control's
        /// fields in slots 1 to 13.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            if (savedState != null)
            {
            
                object[] state = (object[])savedState;
                base.LoadViewState(state[0]);
                // Convert.ToString turns a saved null into an empty string, so null query parts
                // come back empty after a postback.
                SqlWhere = Convert.ToString(state[1]);
                TableNames = Convert.ToString(state[2]);
                ColumnNames = Convert.ToString(state[3]);
                OrderColumn = Convert.ToString(state[4]);
                // The counters were saved as ints, so parsing their text gives the same numbers
                // back.
                PowerPageCount = int.Parse(state[5].ToString());
                RecordsCount = int.Parse(state[6].ToString());
                PowerPageIndex = int.Parse(state[7].ToString());
                ShowExport = bool.Parse(state[8].ToString());
                GroupBy = Convert.ToString(state[9]);
                UseDefaultDataSource = bool.Parse(state[10].ToString());
                // A restored handler replaces the current one; when none was saved, the handler
                // attached in this request is kept.
                CheckPermission = (state[11] as EventHandler) ?? CheckPermission;
                ShowExportExcel = bool.Parse(state[12].ToString());
                ShowExportWord = bool.Parse(state[13].ToString());
            }
        }
        protected override object  SaveViewState()
        {
            // Always 14 slots, so LoadViewState can read every index without length checks.
            object[] state = new object[14];
            state[0] = base.SaveViewState();
            state[1] = SqlWhere;
            state[2] = TableNames;
            state[3] = ColumnNames;
            state[4] = OrderColumn;
            state[5] = PowerPageCount;
            state[6] = RecordsCount;
            state[7] = PowerPageIndex;
            state[8] = ShowExport;
            state[9] = GroupBy;
            state[10] = UseDefaultDataSource;
            // Only handlers without a target (static methods) can be serialised into view state.
            state[11] = CheckPermission != null && CheckPermission.GetInvocationList().All(d => d.Target == null) ? CheckPermission : null;
            state[12] = ShowExportExcel;
            state[13] = ShowExportWord;
            return state;
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            // Once rows exist, the last row of the inner table is made visible again on each
            // data-bound row.
            if (this.Rows.Count != 0)
            {
                Control cRow = this.Controls[0];
                int cRowCount = cRow.Controls.Count;
                cRow.Controls[cRowCount - 1].Visible = true;
            }
            base.OnRowDataBound(e);
            if (DataKeyNames != null && DataKeyNames.Length != 0 && e.Row.RowType == DataControlRowType.DataRow)
            {
                object item = e.Row.DataItem;
                if (item != null)
                {
                    // The property named by the first data key is found by name without case,
                    // which works for DataRowView items and plain objects alike.
                    PropertyDescriptor prop = System.ComponentModel.TypeDescriptor.GetProperties(item)
                        .Find(DataKeyNames[0], true);
                    string key = Convert.ToString(prop.GetValue(item));
                    // The key text is written as the rowId attribute that CheckedValue compares
                    // against.
                    e.Row.Attributes.Add(ROWIDFLAG, key);
                }
            }
            // The JSON handler is attached after the base call, so RowDataBound subscribers have
            // already run.
            if (BindJsonClick && e.Row.RowType == DataControlRowType.DataRow)
            {
                BuildJsonRow(e.Row);
            }
        }

        protected override void OnRowCreated(GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.Header)
            {
                // Header and pager rows render inside thead and tfoot instead of tbody.
                e.Row.TableSection = TableRowSection.TableHeader;
            }
            if (e.Row.RowType == DataControlRowType.Pager)
            {
                e.Row.TableSection = TableRowSection.TableFooter;
            }
            base.OnRowCreated(e);

            if (e.Row.RowType == DataControlRowType.EmptyDataRow && ShowEmptyDataHeader)
            {
                //当显示空数据行时，添加加重写标题
                if (EmptyDataTemplate == null)
                {
                    // Existing header rows are searched first, so a repeated empty-row creation
                    // does not add a second header.
                    bool headerRowExists = false;
                    foreach (Control c in this.Controls[0].Controls)
                    {
                        if (c is GridViewRow)
                        {
                            GridViewRow row = c as GridViewRow;
                            if (row.RowType == DataControlRowType.Header)
                            {
                                headerRowExists = true;
                                break;
                            }
                        }
                    }

                    if (!headerRowExists)
                    {
                        // The -1 indexes mark a row that belongs to no data item. It gets one
                        // header cell per visible column and is appended to the inner table.
                        GridViewRow headerRow = new GridViewRow(-1, -1,
                                                                DataControlRowType.Header,
                                                                DataControlRowState.Normal);

                        headerRow.CssClass = HeaderStyle.CssClass;

                        foreach (DataControlField col in this.Columns)
                        {
                            if (col.Visible)
                            {
                                TableHeaderCell cell = new TableHeaderCell();
                                cell.Text = col.HeaderText;
                                headerRow.Cells.Add(cell);
                            }
                        }
                        this.Controls[0].Controls.Add(headerRow);
                    }
                }
            }



            if (e.Row.RowType == DataControlRowType.Header || e.Row.RowType == DataControlRowType.EmptyDataRow)
            {
                // 新增数据按钮
                if (ShowAddData && !ExportingExcel && !ExportingWord)
                {
                    // The link button is added to the grid's own Controls, next to the table.
                    btnAddData.Click += new EventHandler(btnAddData_Click);
                    btnAddData.OnClientClick = OnAddClientClick;
                    btnAddData.CssClass = "btn-link";

                    // The icon and caption are built only once, because the button instance is
                    // reused.
                    if (btnAddData.Controls.Count == 0)
                    {
                        HtmlGenericControl ctrl = new HtmlGenericControl("span");
                        ctrl.InnerText = AddText;
                        ctrl.Controls.AddAt(0, new HtmlImage() { Src = this.ResolveUrl("~/Themes/Images/btn_add.gif") });
                        btnAddData.Controls.Add(ctrl);
                    }

                    this.Controls.Add(btnAddData);
                }

                //默认有排序和导出按钮
                if (!AllowPaging && ShowPager)
                {
                    // The hidden export buttons exist only when paging is off and the pager is
                    // shown; CreatePagerRow's visible buttons post back through them.
                    ScriptManager sm = ScriptManager.GetCurrent(this.Page);
                    if (ShowExport || ShowExportExcel)
                    {
                        btnExportEx = new ImageButton();
                        btnExportEx.EnableTheming = false;
                        btnExportEx.ID = "ExportExcel";
                        this.Controls.Add(btnExportEx);
                        btnExportEx.Style.Add(HtmlTextWriterStyle.Display, "none");
                        btnExportEx.Click += new ImageClickEventHandler(btnExport_Click);
                        // Registering the button as a postback control makes it do a full postback
                        // inside an UpdatePanel, so the file download reaches the browser.
                        if (sm != null) sm.RegisterPostBackControl(btnExportEx);
                    }
                    if (ShowExport || ShowExportWord)
                    {
                        btnExportWo = new ImageButton();
                        btnExportWo.EnableTheming = false;
                        btnExportWo.ID = "ExportWord";
                        btnExportWo.Style.Add(HtmlTextWriterStyle.Display, "none");
                        this.Controls.Add(btnExportWo);
                        btnExportWo.Click += new ImageClickEventHandler(btnExport_Click);
                        if (sm != null) sm.RegisterPostBackControl(btnExportWo);
                    }
                }
            }

            //添加 单元格绑定数据事件
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                foreach (TableCell cell in e.Row.Cells)
                {
                    // Every data cell forwards its DataBinding to the CellBinding event.
                    cell.DataBinding += new EventHandler(cell_DataBinding);
                }
            }
            if (e.Row.RowType == DataControlRowType.Pager)
            {
                // The built-in pager content is cleared and replaced by this control's buttons and
                // counters.
                e.Row.Cells[0].Controls.Clear();
                CreatePagerRow(e.Row.Cells[0]);
            }
            else if (e.Row.RowType == DataControlRowType.Header && AllowSorting)
            {
                // The header cells are assumed to line up with Columns by position; only columns
                // with a SortExpression get their sort link underlined.
                int i = 0;
                foreach (TableCell cell in e.Row.Cells)
                {
                    if (Columns[i].SortExpression != string.Empty)
                    {
                        LinkButton lbt = cell.Controls[0] as LinkButton;
                        if (lbt != null)
                        {
                            lbt.Style.Add(HtmlTextWriterStyle.TextDecoration, "underline");
                        }
                    }
                    i++;
                }
            }
        }

        private void cell_DataBinding(object sender, EventArgs e)
        {
            if (CellBinding != null)
            {
                CellBinding(sender, e);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // An existing bottom pager is forced visible. Otherwise, when paging is off, one is
            // built by hand for grids that have rows and ShowPager set.
            GridViewRow pagerRow = this.BottomPagerRow;
            if (pagerRow != null)
            {
                pagerRow.Visible = true;
            }
            else if (Rows.Count > 0 && ShowPager)
            {
                pagerRow = new GridViewRow(-1, -1, DataControlRowType.Pager, DataControlRowState.Normal);
                pagerRow.TableSection = TableRowSection.TableFooter;
                pagerRow.Visible = true;
                TableCell pagerCell = new TableCell();
                // The cell spans every declared column, visible or not.
                pagerCell.ColumnSpan = this.Columns.Count;
                pagerRow.Cells.Add(pagerCell);
                CreatePagerRow(pagerRow.Cells[0]);
                this.Controls[0].Controls.Add(pagerRow);
            }

            base.OnPreRender(e);
            //修复冻结报错bug
            if (AllowFrozing)
            {
                // SetFrozen runs after the base prerender, once the row hierarchy is final.
                SetFrozen();
            }
            if (AutoUpdateData)
            {
                // Both embedded scripts are registered for the auto-update feature; Render adds
                // the startup call.
                Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.spin.min.js");
                Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.lightpowergirdview.js");
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The table and the controls beside it (LightCheckField's hidden field, FlexGridView's group bar) are
            // written through RenderChildren, as .NET's GridView does; Mono's GridView.Render writes the table alone.
            PrepareControlHierarchy();
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            RenderChildren(writer);
            writer.RenderEndTag();
            // The parameter list is passed to the client as JSON in a hidden field named ClientID
            // plus "_hiParam".
            if (this.ParamCtrlSource != null)
            {
                JavaScriptSerializer jss = new JavaScriptSerializer();
                string json = jss.Serialize(this.ParamCtrlSource);
                ScriptManager.RegisterHiddenField(this.Page, this.ClientID + "_hiParam", json);
            }
            if (AutoUpdateData)
            {
                // Example result:
                // $(function(){$('#g1').autoUpdateGrid();$.autoUpdateGrid.updatePostMethod='SaveRow';}).
                string script = string.Format("$('#{0}').autoUpdateGrid();", this.ClientID);
                script += string.Format("$.autoUpdateGrid.updatePostMethod='{0}';", AutoUpdateMethod);
                if (!string.IsNullOrEmpty(AscxUri))
                {
                    script += string.Format(" $.autoUpdateGrid.ascxUri='{0}';", AscxUri);
                }
                script = string.Format("$(function(){{{0}}});", script);
                ScriptManager.RegisterStartupScript(this, this.GetType(), "AutoUpdateClientMethod", script, true);
            }
        }

        private void SetFrozen()
        {
            if (this.Controls.Count == 0) return;

            int frozenRowNum = 0;
            // With the default of 1, the leading visible header rows are counted and counting
            // stops at the first other GridViewRow. A hand-built extra header row gives headerRows
            // 2.
            if (FrozenRowNum == 1)
            {
                //当冻结行数为1时，自动根据重绘检测需要冻结的行数
                foreach (Control c in this.Controls[0].Controls)
                {
                    if (c is GridViewRow)
                    {
                        GridViewRow row = c as GridViewRow;
                        if (row.RowType == DataControlRowType.Header && row.Visible)
                        {
                            frozenRowNum++;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                frozenRowNum = FrozenRowNum;
            }

            //添加样式
            string skinPath = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Style.superTable.css");
            // The stylesheet link is added once per page, even with several frozen grids.
            bool mark = false;//true时已添加了样式
            foreach (Control cls in this.Page.Header.Controls)
            {
                if (cls.ID == superTableCss)
                {
                    mark = true; break;
                }
            }
            if (!mark)
            {
                HtmlLink link = new HtmlLink();
                link.ID = superTableCss;
                link.Attributes.Add("href", skinPath);
                link.Attributes.Add("type", "text/css");
                link.Attributes.Add("rel", "stylesheet");
                this.Page.Header.Controls.Add(link);
            }

            //添加脚本
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.jquery.superTable.js");
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.superTable.js");


            // Example: $(function ()
            // {$('#g1').toSuperTable({width:'auto',height:'auto',fixedCols:2,headerRows:1});});
            // the ClientID key gives each grid its own script.
            string js = string.Format("$(function () {{$('#{0}').toSuperTable({{width:'{1}',height:'{2}',fixedCols:{3},headerRows:{4}}});}});",
                             this.ClientID, FrozenWidth, FrozenHeight, FrozenColNum, frozenRowNum);
            ScriptManager.RegisterStartupScript(this.Page, this.GetType(), this.ClientID, js, true);
        }

        protected override void OnRowCommand(GridViewCommandEventArgs e)
        {
            //注意：这里的OnRowCommand在翻页时，会回发两次
            switch (e.CommandName)
            {//翻页控件
                case "First":
                    // First always rebinds, even when the grid is already on page 0.
                    PowerPageIndex = 0;
                    Paging = true;
                    if (UseDefaultDataSource)
                    {
                        PageIndex = PowerPageIndex;
                        if (!string.IsNullOrEmpty(BindGridViewMethod))
                        {
                            ReflectBindGridView();
                        }
                    }
                    else PagingData();

                    break;
                case "Pre":
                    Paging = true;
                    // Pre moves back only above page 0, but the query path still rebinds on page
                    // 0.
                    if (PowerPageIndex > 0)
                    {
                        PowerPageIndex--;


                        if (UseDefaultDataSource)
                        {
                            PageIndex = PowerPageIndex;
                            if (!string.IsNullOrEmpty(BindGridViewMethod))
                            {
                                ReflectBindGridView();
                            }
                        }
                    }
                    if (!UseDefaultDataSource)
                        PagingData();
                    break;
                case "Next":
                    Paging = true;
                    // Next moves forward only while a later page exists.
                    if (PowerPageIndex < PowerPageCount - 1)
                    {
                        PowerPageIndex++;
                        if (UseDefaultDataSource)
                        {
                            PageIndex = PowerPageIndex;
                            if (!string.IsNullOrEmpty(BindGridViewMethod))
                            {
                                ReflectBindGridView();
                            }
                        }
                    }
                    if (!UseDefaultDataSource)
                        PagingData();
                    break;
                case "Last":
                    Paging = true;
                    // Last jumps to the final page from the stored page count.
                    PowerPageIndex = PowerPageCount - 1;
                    if (UseDefaultDataSource)
                    {
                        PageIndex = PowerPageIndex;
                        if (!string.IsNullOrEmpty(BindGridViewMethod))
                        {
                            ReflectBindGridView();
                        }
                    }
                    if (!UseDefaultDataSource)
                        PagingData();
                    break;
                case "GoTo":
                    Paging = true;
                    // The typed page number comes from the GoToNum box in the bottom pager.
                    TextBox txt = BottomPagerRow.FindControl("GoToNum") as TextBox;
                    int go = 0;
                    int.TryParse(txt.Text, out go);
                    // Numbers of 0 or less, and text that does not parse, go to page 1; numbers
                    // above the page count go to the last page. Example: "abc" gives page 1, and
                    // "7" with 5 pages gives page 5, then zero-based index 4.
                    bool bl = go <= 0 ? true : go == 0 ? true : false;
                    if (bl)
                    {
                        go = 1;
                    }
                    else if (go > PowerPageCount)
                    {
                        go = PowerPageCount;
                    }
                    go = go - 1;
                    PowerPageIndex = go;
                    if (UseDefaultDataSource)
                    {
                        PageIndex = PowerPageIndex;
                        if (!string.IsNullOrEmpty(BindGridViewMethod))
                        {
                            ReflectBindGridView();
                        }
                    }
                    else PagingData();
                    break;
                default:
                    break;
            }
            // The base handler still runs after paging, so RowCommand subscribers see every
            // command.
            base.OnRowCommand(e);
        }

        /// <summary>
        /// 按照升序降序重新绑定数据
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSorting(GridViewSortEventArgs e)
        {
            // Sorting the same field again flips the direction; a new field starts ascending.
            // Example: clicking Name twice goes asc, then desc.
            if (e.SortExpression.ToLower() == SortField.ToLower())
            {
                IsSortAscending = !IsSortAscending;
            }
            else
            {
                IsSortAscending = true;
            }
            SortField = e.SortExpression.ToLower();
            IsSort = true;
            // The query path rebuilds ORDER BY from SortField. The default-source path calls the
            // bind method, which lets PagingData sort in memory, or leaves the sort to GridView.
            if (!UseDefaultDataSource)
            {
                PagingData();
            }
            else
            {
                if (!string.IsNullOrEmpty(BindGridViewMethod))
                {
                    ReflectBindGridView();
                }
                else
                {
                    base.OnSorting(e);
                }
            }
        }

        /// <summary>
        /// 根据定义的BindGridViewMethod方法重新绑定数据
        /// </summary>
        protected void ReflectBindGridView()
        {
            Control UserControl = null;
            string BindGridViewMethodName = null;
            // Example: "UserControl.BindData" walks up the parents to the first UserControl and
            // calls its BindData; the text after the first dot is the method name.
            if (BindGridViewMethod.StartsWith("UserControl", StringComparison.CurrentCultureIgnoreCase))
            {
                Control control = this.Parent;
                for (; !(control is UserControl); control = control.Parent)
                {
                }
                UserControl = control;
                BindGridViewMethodName = BindGridViewMethod.Split('.')[1];
            }
            else
            {
                UserControl = Page;
                BindGridViewMethodName = BindGridViewMethod;
            }

            Type type = UserControl.GetType();
            // The method is called as a public instance method with no arguments, and its return
            // value is ignored.
            object value = type.InvokeMember(BindGridViewMethodName, BindingFlags.InvokeMethod
                 | BindingFlags.Instance
                 | BindingFlags.Public,
                     null, UserControl, null);
        }

        /// <summary>
        /// 应用的链接
        /// </summary>
        protected Database appDatabase = null;
        /// <summary>
        /// Created on first use from the default Enterprise Library database; assigning a value
        /// overrides it.
        /// </summary>
        public Database AppDatabase
        {
            get
            {
                if (appDatabase == null)
                {
                    appDatabase = DatabaseFactory.CreateDatabase();
                }
                return appDatabase;
            }
            set
            {
                appDatabase = value;
            }
        }

        /// <summary>
        /// 数据分页
        /// </summary>
        public virtual void PagingData()
        {
            // BeginExport runs first, so the query below already uses the widened page size.
            if (ExportingExcel || ExportingWord)
            {
                BeginExport();
            }
            if (Paging && BeforePaging != null) BeforePaging(this, null);

            int PCNumber = 0;
            if (!UseDefaultDataSource)
            {
                int BeginNumber = 0;
                int EndNumber = 0;
                // Example: PageSize 15 and PowerPageIndex 2 give rows 31 to 45.
                BeginNumber = PageSize * PowerPageIndex + 1;
                EndNumber = (PowerPageIndex + 1) * PageSize;
                // Nulls become empty strings so they format to nothing; the properties themselves
                // are changed and persist.
                if (SqlWhere == null)
                    SqlWhere = string.Empty;
                if (OrderColumn == null)
                    OrderColumn = string.Empty;
                if (GroupBy == null)
                    GroupBy = string.Empty;

                if (!string.IsNullOrEmpty(SortField))
                {
                    // An active sort overwrites OrderColumn, and the new value persists through
                    // view state.
                    OrderColumn = IsSortAscending ? SortField : SortFieldDESC;
                }

                //用SqlDialect公共方法实现oralce数据源适配
                DbCommand objDBCommand = null;
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
                {
                    // A CTE numbers the rows and keeps one page, and a second statement counts all
                    // rows, giving two result tables.
                    string sqlformat = string.Format(@"With TempPageTable As
                                (SELECT {0},ROW_NUMBER() OVER (Order By {1}) as RowNumber FROM {2} {3} {4})
                                Select * From TempPageTable Where RowNumber between {5} and {6} ORDER BY RowNumber;
                                Select Count(*) From {2} {3} {4}", ColumnNames, OrderColumn, TableNames, SqlWhere, GroupBy, BeginNumber,

                                EndNumber);
                    objDBCommand = AppDatabase.GetSqlStringCommand(sqlformat);
                }
                else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.OracleServer)
                {
                    // Each ref cursor becomes one DataSet table, page rows first and count second,
                    // in the same layout as the SQL Server batch.
                    string sqlFormat = string.Format(@"BEGIN open :cur_out FOR SELECT * FROM (SELECT {0},ROW_NUMBER() OVER (Order By {1}) as RN FROM {2} {3} {4}) TempPageTable WHERE RN>={5} and RN<={6};open :num_out FOR SELECT COUNT(*) FROM {2} {3} {4};END;", ColumnNames, OrderColumn,
                                               TableNames, SqlWhere, GroupBy, BeginNumber, EndNumber);
                    objDBCommand = AppDatabase.GetSqlStringCommand(sqlFormat);
                    OracleParameter pRowSet = new OracleParameter("cur_out", OracleType.Cursor);
                    OracleParameter pRowcount = new OracleParameter("num_out", OracleType.Cursor);
                    pRowSet.Direction = ParameterDirection.Output;
                    pRowcount.Direction = ParameterDirection.Output;
                    objDBCommand.Parameters.Add(pRowSet);
                    objDBCommand.Parameters.Add(pRowcount);
                }
                else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    // MariaDB 10.2+ has ROW_NUMBER(); the page bounds go as parameters and both
                    // result sets come back from one multi-statement command.
                    string sqlFormat = string.Format(@"SELECT * FROM (SELECT {0},ROW_NUMBER() OVER (Order By {1}) as RowNumber FROM {2} {3} {4}) TempPageTable
                                WHERE RowNumber BETWEEN {5} AND {6} ORDER BY RowNumber;
                                SELECT COUNT(*) FROM {2} {3} {4}", ColumnNames, OrderColumn, TableNames, SqlWhere, GroupBy,
                                SqlDialectFactory.DBDialectInstance.ParameterPrefix + "beginNumber", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "endNumber");
                    // The page bounds are passed as parameters built with the dialect's prefix.
                    objDBCommand = AppDatabase.GetSqlStringCommand(sqlFormat);
                    AppDatabase.AddInParameter(objDBCommand, "beginNumber", DbType.Int32, BeginNumber);
                    AppDatabase.AddInParameter(objDBCommand, "endNumber", DbType.Int32, EndNumber);
                }
                using (DataSet ds = AppDatabase.ExecuteDataSet(objDBCommand))
                {
                    this.DataSource = ds.Tables[0];
                    // Without GROUP BY the count is the single cell. With it there is one row per
                    // group, so 12 groups count as 12.
                    if (string.IsNullOrEmpty(GroupBy))
                        RecordsCount = int.Parse(ds.Tables[1].Rows[0][0].ToString());
                    else
                        RecordsCount = ds.Tables[1].Rows.Count;

                    PCNumber = RecordsCount / PageSize;

                    // Example: 31 records at 15 per page give 31 / 15 = 2 with remainder 1, so 3
                    // pages; 30 records give exactly 2.
                    PowerPageCount = RecordsCount % PageSize == 0 ? PCNumber : PCNumber + 1;
                }

            }
            else
            {
                if (this.DataSource != null)
                {
                    // Checks run in turn and a later match overwrites an earlier one; a DataView
                    // matches both the ICollection and the DataView test, with the same count.
                    if (this.DataSource is DataSet)
                        RecordsCount = ((DataSet)this.DataSource).Tables[0].Rows.Count;
                    if (this.DataSource is ICollection)
                        RecordsCount = ((ICollection)this.DataSource).Count;
                    if (this.DataSource is DataTable)
                        RecordsCount = ((DataTable)this.DataSource).Rows.Count;
                    if (this.DataSource is DataView)
                        RecordsCount = ((DataView)this.DataSource).Count;

                    // Only a warning script is sent; the data is still bound.
                    if (IsCheckCount && !IsTreeGrid)
                    {
                        if (RecordsCount > MaxCount)
                        {
                            string alert = string.Format("alert('列表{0}绑定的数据源条数超过{1}条,请修改绑定方式。');", this.ID, MaxCount);
                            System.Web.UI.ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "quickAlert", alert, true);
                        }
                    }
                    PCNumber = RecordsCount / PageSize;
                    PowerPageCount = RecordsCount % PageSize == 0 ? PCNumber : PCNumber + 1;

                    // A copy is sorted with zh-CN culture rules for string comparison, and the
                    // sorted table replaces DataSource, leaving the caller's data unchanged.
                    if (this.IsSort && (this.DataSource is DataSet || this.DataSource is DataTable || this.DataSource is DataView))
                    {
                        DataTable newData = new DataTable();
                        if (this.DataSource is DataSet)
                            newData = ((DataSet)this.DataSource).Tables[0].Copy();
                        if (this.DataSource is DataTable)
                            newData = ((DataTable)this.DataSource).Copy();
                        if (this.DataSource is DataView)
                            newData = ((DataView)this.DataSource).Table.Copy();
                        DataView dv = newData.DefaultView;
                        dv.Table.Locale = new CultureInfo("zh-CN");
                        dv.Sort = IsSortAscending ? SortField : SortFieldDESC;
                        newData = dv.ToTable();
                        this.DataSource = newData;
                    }
                }

            }
            if (BeforeBinding != null) BeforeBinding(this, null);



            // CheckPermission runs after DataBind, so it sees the bound rows.
            this.DataBind();

            if (CheckPermission != null) CheckPermission(this, null);

            //导出
            if (ExportingExcel || ExportingWord)
            {
                // The export render follows the bind, which for an export covers every record.
                EndExport();
            }
        }

        /// <summary>
        /// 创建分页控件
        /// </summary>
        /// <param name="pagerCell"></param>
        protected virtual void CreatePagerRow(TableCell pagerCell)
        {
            // The report button is added first and wired by BuildFlotChart to run the chart on the
            // client.
            if (ShowReport)
            {
                ImageButton btnRep = new ImageButton();
                btnRep.ID = "BtnReport";
                btnRep.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_report.gif");
                pagerCell.Controls.Add(btnRep);
                //报表
                BuildFlotChart(btnRep);
            }
            var sm = ScriptManager.GetCurrent(this.Page);
            if (ShowExport || ShowExportExcel)
            {
                ImageButton btnExcel = new ImageButton();
                btnExcel.EnableTheming = false;
                btnExcel.CssClass = BtnCss;
                btnExcel.ImageUrl = this.ResolveUrl("~/Themes/Images/ico_excel.gif");
                btnExcel.ID = "BtnExcel";
                btnExcel.ToolTip = "导出Excel";
                btnExcel.BorderWidth = Unit.Pixel(1);
                pagerCell.Controls.Add(btnExcel);
                // Without paging, the visible button posts back through the hidden ExportExcel
                // button made in OnRowCreated; with paging it handles the click itself.
                if (!AllowPaging)
                {
                    btnExcel.OnClientClick = "javascript:" + this.Page.ClientScript.GetPostBackEventReference(btnExportEx, "");
                }
                else
                {
                    btnExcel.Click += new ImageClickEventHandler(btnExport_Click);
                    if (sm != null) sm.RegisterPostBackControl(btnExcel);
                }
            }
            if (ShowExport || ShowExportWord)
            {
                ImageButton btnWord = new ImageButton();
                btnWord.EnableTheming = false;
                btnWord.CssClass = BtnCss;
                btnWord.ImageUrl = this.ResolveUrl("~/Themes/Images/ico_word.gif");
                btnWord.ID = "BtnWord";
                btnWord.ToolTip = "导出Word";
                btnWord.EnableTheming = false;
                btnWord.BorderWidth = Unit.Pixel(1);
                pagerCell.Controls.Add(btnWord);
                // The Word button follows the same rule through the hidden ExportWord button.
                if (!AllowPaging)
                {
                    btnWord.OnClientClick = "javascript:" + this.Page.ClientScript.GetPostBackEventReference(btnExportWo, "");
                }
                else
                {
                    btnWord.Click += new ImageClickEventHandler(btnExport_Click);
                    if (sm != null) sm.RegisterPostBackControl(btnWord);
                }
            }
            // A separator follows the export buttons whenever either of them is shown.
            if ((ShowExport || ShowExportExcel) || ShowExportWord)
            {
                HtmlGenericControl span = new HtmlGenericControl();
                span.TagName = "span";
                span.Attributes.Add("class", "splitline");
                pagerCell.Controls.Add(span);
            }
            //分页
            if (RecordsCount > PageSize && AllowPaging)
            {
                ImageButton btnFirst = new ImageButton();
                btnFirst.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_First.gif");
                btnFirst.AlternateText = "首页 ";
                btnFirst.EnableTheming = false;
                btnFirst.CssClass = BtnCss;
                btnFirst.BorderWidth = Unit.Pixel(1);
                btnFirst.ToolTip = "转到首页";
                btnFirst.CommandName = "First";
                btnFirst.CommandArgument = PagingArgument;
                pagerCell.Controls.Add(btnFirst);

                ImageButton btnPrev = new ImageButton();
                btnPrev.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_Pre.gif");
                btnPrev.AlternateText = "上一页 ";
                btnPrev.ToolTip = "转到上一页";
                btnPrev.CommandName = "Pre";
                btnPrev.CommandArgument = PagingArgument;
                btnPrev.EnableTheming = false;
                btnPrev.CssClass = BtnCss;
                btnPrev.BorderWidth = Unit.Pixel(1);
                pagerCell.Controls.Add(btnPrev);

                ImageButton btnNext = new ImageButton();
                btnNext.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_Next.gif");
                btnNext.AlternateText = "下一页 ";
                btnNext.ToolTip = "转到下一页";
                btnNext.CommandName = "Next";
                btnNext.CommandArgument = PagingArgument;
                btnNext.EnableTheming = false;
                btnNext.CssClass = BtnCss;
                btnNext.BorderWidth = Unit.Pixel(1);
                pagerCell.Controls.Add(btnNext);

                ImageButton btnLast = new ImageButton();
                btnLast.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_Last.gif");
                btnLast.AlternateText = "末页 ";
                btnLast.ToolTip = "转到最后一页";
                btnLast.CommandName = "Last";
                btnLast.CommandArgument = PagingArgument;
                btnLast.EnableTheming = false;
                btnLast.CssClass = BtnCss;
                btnLast.BorderWidth = Unit.Pixel(1);
                pagerCell.Controls.Add(btnLast);

                // Page 0 disables First and Previous with greyed images, and the last page
                // disables Next and Last. Navigation always has at least two pages, so the two
                // cases never coincide.
                if (PowerPageIndex == 0)
                {
                    btnFirst.Enabled = false;
                    btnFirst.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_Firsti.gif");
                    btnPrev.Enabled = false;
                    btnPrev.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_Prei.gif");
                }
                else if (PowerPageIndex == PowerPageCount - 1)
                {
                    btnNext.Enabled = false;
                    btnNext.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_Nexti.gif");
                    btnLast.Enabled = false;
                    btnLast.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_Lasti.gif");
                }

                TextBox txt = new TextBox();
                txt.ID = "GoToNum";
                txt.Width = Unit.Parse("20");
                // A MaxLength of 3 allows page numbers up to 999 to be typed.
                txt.MaxLength = 3;
                txt.Text = (PowerPageIndex + 1).ToString();
                txt.Style.Add(HtmlTextWriterStyle.Cursor, "text");
                ImageButton btnGo = new ImageButton();
                btnGo.ImageUrl = this.ResolveUrl("~/Themes/Images/btn_go.png");
                btnGo.EnableTheming = false;
                btnGo.CssClass = BtnCss;
                btnGo.BorderWidth = Unit.Pixel(1);
                btnGo.CommandName = "GoTo";
                btnGo.CommandArgument = PagingArgument;

                pagerCell.Controls.Add(txt);
                pagerCell.Controls.Add(btnGo);

            }



            //每页显示行数
            if (ShowPageSizeChange && AllowPaging)
            {
                DropDownList ddlPageSize = new DropDownList();
                ddlPageSize.EnableTheming = false;
                ddlPageSize.AutoPostBack = true;
                //转换枚举

                foreach (var item in Enum.GetValues(typeof(PageSizeFlag)))
                {
                    // GetHashCode yields each enum value, so the options read 10 through 1000.
                    ddlPageSize.Items.Add(item.GetHashCode().ToString());
                }
                // The current size is preselected only when it is one of the listed options.
                ListItem li = ddlPageSize.Items.FindByValue(PageSize.ToString());
                if (li != null) li.Selected = true;
                ddlPageSize.SelectedIndexChanged += new EventHandler(ddlPageSize_SelectedIndexChanged);
                LiteralControl lSizeChangeInfo = new LiteralControl();
                lSizeChangeInfo.Text = "每页显示";
                pagerCell.Controls.Add(lSizeChangeInfo);
                pagerCell.Controls.Add(ddlPageSize);
            }
            LiteralControl LRecordInfo = new LiteralControl();
            StringBuilder sb = new StringBuilder();
            // Example: 45 records on the second of 3 pages show "总数 45 第2/3页"; the page part
            // appears only with paging.
            sb.Append("&nbsp;总数&nbsp;" + RecordsCount.ToString() + " ");
            if (AllowPaging)
            {
                sb.Append("第" + (PowerPageIndex + 1).ToString() + "/" + PowerPageCount.ToString() + "页");
            }
            LRecordInfo.Text = sb.ToString();
            pagerCell.Controls.Add(LRecordInfo);
        }
        //每页记录数选择事件
        private void ddlPageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = sender as DropDownList;
            // A new size always returns to the first page.
            PageSize = int.Parse(ddl.SelectedValue);
            PageIndex = 0;
            PowerPageIndex = 0;
            // A PageSizeChanged handler takes over the rebind; otherwise the query path or the
            // bind method runs.
            if (PageSizeChanged != null)
            {
                PageSizeChanged(this, null);
            }
            else if (!UseDefaultDataSource)
            {
                PagingData();
            }
            else
            {
                if (!string.IsNullOrEmpty(BindGridViewMethod))
                {
                    ReflectBindGridView();
                }
            }
        }



        #endregion

        #region 读取服务端输出的选中数据 从Hidden中获取

        public HtmlInputHidden CheckedHiArray
        {
            get
            {
                // The hidden field is looked up by this grid's ID plus "_hiArray"; the property is
                // null when no such field exists.
                Control cHidden = FindControl(this.ID + "_hiArray");
                return cHidden as HtmlInputHidden;
            }
        }

        /// <summary>
        /// 返回当前隐藏域的ClientID;
        /// </summary>
        public string CheckedClientID
        {
            get
            {
                if (CheckedHiArray != null) return CheckedHiArray.ClientID;
                else return string.Empty;
            }
        }

        /// <summary>
        /// 获取或设置记录勾选框 选中的Key值 
        /// </summary>
        public List<string> CheckedValue
        {
            get
            {
                if (CheckedHiArray != null)
                {
                    string item = CheckedHiArray.Value;
                    List<string> selectedValueList = new List<string>();
                    if (item != string.Empty)
                    {
                        // The field holds a JSON array of key strings; an empty field gives an
                        // empty list.
                        selectedValueList = JsonSerializer.Deserialize<List<string>>(item);
                    }


                    // With data keys set, the checked keys are cut down to those on the current
                    // rows. Example: stored ["1","2","9"] with rows 1, 2 and 3 gives ["1","2"].
                    if (DataKeyNames != null && DataKeyNames.Length != 0)
                    {
                        string key = DataKeyNames[0];

                        /////隐藏值中比当前数据多的值清空，隐藏中有的多，但是gridview没有则移除新的方法

                        List<string> GridViewKeys = new List<string>();
                        foreach (GridViewRow r in this.Rows)
                        {
                            if (r.RowType == DataControlRowType.DataRow)
                            {
                                GridViewKeys.Add(r.Attributes[ROWIDFLAG]);
                            }
                        }
                        List<string> removeValueList = new List<string>();
                        foreach (string t in selectedValueList)
                        {
                            if (!GridViewKeys.Contains(t))
                            {
                                removeValueList.Add(t);
                            }
                        }
                        foreach (string r in removeValueList)
                        {
                            selectedValueList.Remove(r);
                        }
                    }
                    return selectedValueList;

                }
                else return null;
            }
            set
            {
                //增加隐藏域空白时的赋值
                if (CheckedHiArray != null)
                {
                    // A null list clears the field, and any other list is stored as JSON. Without
                    // the hidden field the value is dropped.
                    if (value != null)
                    {
                        CheckedHiArray.Value = JsonSerializer.Serialize(value);
                    }
                    else
                    {
                        CheckedHiArray.Value = string.Empty;
                    }
                }
            }
        }
        #endregion
        #region 自动更新数据

        /// <summary>
        /// Grid对应的参数
        /// 获取或设置控值源集合的json格式
        /// </summary>
        public List<ParamCtrlSource> ParamCtrlSource
        {
            get
            {
                // Stored as a JSON string, so each read returns a new list; changes to it are
                // saved only by assigning it back.
                if (ViewState["ParamCtrlSource"] != null)
                {
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    return jss.Deserialize<List<ParamCtrlSource>>(Convert.ToString(ViewState["ParamCtrlSource"]));
                }
                else return null;
            }
            set
            {
                // Assigning null does not clear a stored list.
                if (value != null)
                {
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    ViewState["ParamCtrlSource"] = jss.Serialize(value);
                }
            }
        }

        /// <summary>
        /// Turns a posted JSON string into an UpdateData object.
        /// </summary>
        public static UpdateData BuildUpdateData(string jsonString)
        {
            JavaScriptSerializer jss = new JavaScriptSerializer();
            return jss.Deserialize<UpdateData>(jsonString);
        }
        #endregion

        #region 用于添加行按钮

        /// <summary>
        /// 是否显示添加数据按钮
        /// </summary>
        public bool ShowAddData
        {
            get
            {
                // Defaults to false when nothing is stored.
                if (ViewState["ShowAddData"] == null) return false;
                else
                {
                    return (bool)ViewState["ShowAddData"];
                }
            }
            set
            {
                ViewState["ShowAddData"] = value;
            }
        }

        /// <summary>
        /// 添加数据按钮名称
        /// </summary>
        public string AddText
        {
            get
            {
                // Defaults to 添加 when nothing is stored.
                if (ViewState["AddText"] == null) return "添加";
                else
                {
                    return ViewState["AddText"].ToString();
                }
            }
            set
            {
                ViewState["AddText"] = value;
            }
        }

        /// <summary>
        /// Raised by the add button's click, when subscribed.
        /// </summary>
        public event EventHandler AddData;

        /// <summary>
        /// 添加数据的客户端脚本
        /// </summary>
        public string OnAddClientClick { get; set; }

        LinkButton btnAddDataNull = null;
        /// <summary>
        /// Created on first use and reused, so the header row adds the same button each time.
        /// </summary>
        LinkButton btnAddData
        {
            get
            {
                if (btnAddDataNull == null)
                {
                    btnAddDataNull = new LinkButton();
                    // This goes back through the getter, which now returns the new instance
                    // because the field is already set.
                    btnAddData.EnableTheming = false;
                    btnAddDataNull.ID = "_btnAddData";
                }
                return btnAddDataNull;
            }
        }

        void btnAddData_Click(object sender, EventArgs e)
        {
            if (AddData != null)
            {
                AddData(this, null);
            }
        }
        #endregion


        #region 检索属性


        public DataControlField GetColumnByHeaderText(string headerText)
        {
            // A missing header gives index -1, which the Columns indexer rejects with an
            // exception.
            return Columns[GetColumnIndexByHeaderText(headerText)];
        }

        public int GetColumnIndexByHeaderText(string headerText)
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                // Matching ignores case, and the first matching column wins.
                if (Columns[i].HeaderText.ToLower() == headerText.ToLower())
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region Linq查询.爲避免頁面死掉，調整小一點
        /// <summary>
        /// Static, so it is shared by every grid; PagingData warns when a bound source has more
        /// rows than this.
        /// </summary>
        public static int MaxCount = 1000;
        #endregion
        
    }
}
