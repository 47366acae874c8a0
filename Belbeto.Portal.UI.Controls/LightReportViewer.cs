/*
 * Renders a report definition as a WebForms control: a parameter form, then one HTML table per
 * tablix, and it can export a single tablix to Excel or Word. The report is loaded lazily from the
 * name held in ViewState. DataSources runs each dataset's SQL once per request, and each query
 * parameter takes its value from the posted form, then from InputParams, then from
 * ParamDefaultValues. Render writes the refresh button and the parameters, then calls RenderTablix
 * for each tablix. RenderTablix filters the data, walks the column hierarchy to fill the header
 * rows and RowsWithColGroup, then walks the row hierarchy, which reads RowsWithColGroup by index.
 * These shared instance fields are reset per tablix, so the column walk must finish before any row
 * is rendered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using Belbeto.RS;
using Belbeto.OpenXmlHelper;
using System.Web;
using System.Web.Script.Serialization;
using System.IO;
namespace Belbeto.Portal.UI.Controls
{
    [ToolboxData("<{0}:LightReportViewer runat=server></{0}:LightReportGridView>")]
    public class LightReportViewer : WebControl
    {
        /// <summary>
        /// ID given to the stylesheet link that OnPreRender adds to the page header. OnPreRender
        /// looks for this ID first, so several viewers on one page add the link only once.
        /// </summary>
        protected const string superTableCss = "superTable_css";

        /// <summary>
        /// Rows whose RowIndex is at most this value are header rows: GetTDStr emits th cells for
        /// them and GetStartTrStr gives them the header class. SetHeaderRowNum sets it for each
        /// tablix.
        /// </summary>
        private int HeaderRowNum = 0;//几行作为表头显示
        /// <summary>
        /// Count of tr elements opened so far in the current tablix, starting at 1. GetStartTrStr
        /// increments it and RenderTablix resets it to 0. GetTDStr compares it with HeaderRowNum,
        /// so a row's cells must be built after its tr is opened.
        /// </summary>
        private int RowIndex = 0;//表示行号，包括表头
        /// <summary>
        /// Header size per nesting level along the deepest column branch, filled by
        /// GetMembersDepthSize. RenderColHierarchy adds consecutive entries to find how many header
        /// levels one header spans.
        /// </summary>
        private List<float>  ColHeaderSizes;
        /// <summary>
        /// Row-side counterpart of ColHeaderSizes, read by RenderNoGroupRow and RenderRowHierarchy
        /// to work out a row header's colspan.
        /// </summary>
        private List<float>  RowHeaderSizes;

        /// <summary>
        /// Body rows of the tablix being rendered. SetRowsWithColGroup and RenderTablix index them
        /// in parallel with RowsWithColGroup.
        /// </summary>
        private TablixRowsType TablixRows;
        private TablixColumnsType TablixColumns;
        /// <summary>
        /// One entry per body row, in the same order as TablixRows. The column walk appends each
        /// row's cells left to right, together with the group values each rendered column stands
        /// for. The row walk then reads entries by index to emit the td cells.
        /// </summary>
        private List<RowWithColGroup> RowsWithColGroup;

        /// <summary>
        /// Top-level row members of the current tablix. GetWidthRowStr reads them after the row
        /// walk.
        /// </summary>
        private TablixMembersType RowMebers;
        private TablixMembersType ColMebers;
        /// <summary>
        /// Set by btnExport_Click before the tablix is re-rendered. When set, drillthrough links,
        /// the width row and the footer with its export links are left out of the HTML.
        /// </summary>
        protected bool ExportingExcel = false;
        protected bool ExportingWord = false;

        /// <summary>
        /// Hidden LinkButtons whose postback the footer links trigger. Both use btnExport_Click,
        /// which tells them apart by ID.
        /// </summary>
        private LinkButton btnExportExcel = new LinkButton();
        private LinkButton btnExportWord = new LinkButton();
        private LinkButton btnRefresh = new LinkButton();
        
        /// <summary>
        /// Carries the index of the tablix whose export link was clicked. The footer link's onclick
        /// sets it on the client before the postback, and btnExport_Click parses it.
        /// </summary>
        private HtmlInputHidden hiExportIndex = new HtmlInputHidden();
        /// <summary>
        /// Child controls are built in OnInit, not here, because ID is not yet assigned when the
        /// constructor runs.
        /// </summary>
        public LightReportViewer()
            : base()
        { 
        }
        /// <summary>
        /// 报表名称
        /// </summary>
        public string ReportName
        {
            get
            {
                // ViewState keeps the name across postbacks. A missing entry gives an empty
                // string, which is then passed to ReportBuilder.
                return Convert.ToString(this.ViewState["ReportName"]);
            }
            set
            {
                this.ViewState["ReportName"] = value;
            }
        }


        private Report report;
        /// <summary>
        /// 报表对象
        /// </summary>
        public Report Report
        {
            get
            {
                // Fetched once and cached for the lifetime of this control instance, which is one
                // request. btnRefresh_Click nulls the field so the next access fetches the report
                // again.
                if (report == null)
                {
                    report = ReportBuilder.GetReportByName(ReportName);
                }
                return report;
            }
        }
        private Dictionary<string, object> inputParams;
        /// <summary>
        /// 界面输入过的参数
        /// </summary>
        public Dictionary<string, object> InputParams
        {
            get
            {
                if (inputParams == null)
                {
                    // ViewState holds the parameters as a JSON string, deserialized at most once
                    // per request. DeserializeObject returns a Dictionary<string, object> for a
                    // JSON object, and the as-cast yields null for anything else, so callers check
                    // for null.
                    if (this.ViewState["InputParams"] != null)
                    {
                        JavaScriptSerializer jss = new JavaScriptSerializer();
                        inputParams = jss.DeserializeObject(this.ViewState["InputParams"].ToString()) as Dictionary<string, object>;
                    }
                }
                return inputParams;
            }
            set
            {
                // Keeps the live dictionary and its JSON copy in sync. Later changes to the
                // dictionary itself are not written back to ViewState unless the property is set
                // again.
                inputParams = value;
                JavaScriptSerializer jss = new JavaScriptSerializer();
                this.ViewState["InputParams"]=jss.Serialize(value);
            }
        }

        private Dictionary<string, DataTable> dataSources;
        /// <summary>
        /// 报表数据集
        /// </summary>
        public Dictionary<string, DataTable> DataSources
        {
            get
            {
                // Loaded on first access and reused for the rest of the request. Every report
                // dataset ends up in the dictionary under its name.
                if (dataSources == null)
                {
                    Database database = DatabaseFactory.CreateDatabase();
                    using (DbConnection connection = database.CreateConnection())
                    {
                        connection.Open();
                        // The field is assigned before the loop on purpose. LoadDataSource
                        // resolves parameters through ParamDefaultValues, which may load a
                        // referenced dataset itself. Because the dictionary is already visible, it
                        // adds that table here instead of querying it twice.
                        dataSources = new Dictionary<string, DataTable>();
                        DataSetsType datasets=ReportAnalysis.GetDataSets(Report);
                        try
                        {
                        foreach (DataSetType dataset in datasets.DataSet)
                        { 
                          // Skips a dataset that ParamDefaultValues has already added while
                          // resolving defaults. It also skips a repeated dataset name, so the
                          // first one wins.
                          if (dataSources.ContainsKey(dataset.Name)) continue;
                          dataSources.Add(dataset.Name, LoadDataSource(database, dataset));
                        }
                        }
                        catch
                        {
                            // On any failure the partial cache is dropped, so the next access
                            // retries from scratch. The exception still propagates, and Render
                            // catches it and writes its message.
                            dataSources = null;
                            throw;
                        }
                        connection.Close();
                    }
                }
                return dataSources;
            }
        }
        private DataTable LoadDataSource(Database database, DataSetType dataset)
        {
            // Takes the first item whose runtime type is exactly QueryType. A dataset without one
            // leaves query null, and reading query.Items then throws.
            QueryType query = dataset.Items.FirstOrDefault(s => s.GetType() == typeof(QueryType)) as QueryType;
            string sql = ReportAnalysis.GetQuerySql(query);
            QueryParametersType queryparameters = query.Items.FirstOrDefault(s => s.GetType() == typeof(QueryParametersType)) as QueryParametersType;
            DbCommand command = database.GetSqlStringCommand(sql);
            if (queryparameters != null)
            {
                foreach (QueryParameterType queryparameter in queryparameters.QueryParameter)
                {
                    // Every parameter goes to the command as a string. Its value comes from
                    // GetFilterValue: a Parameters! expression is resolved from the form, then
                    // InputParams, then defaults, and any other text is passed as written.
                    string paramexpression = (queryparameter.Items[0] as StringWithDataTypeAttribute).Value;
                    database.AddInParameter(command, queryparameter.Name, System.Data.DbType.String, GetFilterValue(paramexpression));
                }
            }
            // Only the first result table is kept, even if the SQL returns several.
            return database.ExecuteDataSet(command).Tables[0];
        }
        private Dictionary<string, object> paramDefaultValues;
        /// <summary>
        /// 参数默认值
        /// </summary>
        public Dictionary<string, object> ParamDefaultValues
        {
            get
            {
                // Built once per request. It maps every report parameter name to a default string,
                // or to null when the parameter has no default or the default dataset has no rows.
                if (paramDefaultValues == null)
                {
                    paramDefaultValues = new Dictionary<string, object>();
                    ReportParametersType reportParameters=ReportAnalysis.GetReportParameters(Report);
                    foreach (ReportParameterType parameter in reportParameters.ReportParameter)
                    {
                        string paramname = parameter.Name;
                        // Multi-value defaults are joined into one comma-separated string.
                        // GetFilterSql's In branch and the multi-select checkbox list split them
                        // on commas again.
                        bool multival=ReportAnalysis.ReportParameterMultiValue(parameter);
                        string paramval = null;
                        DefaultValueType defaultval = parameter.Items.FirstOrDefault(s => s.GetType() == typeof(DefaultValueType)) as DefaultValueType;
                        if (defaultval != null)
                        {
                            // The first item is taken as the dataset name and the second as the
                            // value field.
                            DataSetReferenceType datasetRef = defaultval.Items.FirstOrDefault(s => s.GetType() == typeof(DataSetReferenceType)) as DataSetReferenceType;
                            if (datasetRef != null)
                            {
                                 string datasetname=(datasetRef.Items[0]).ToString();
                                 string valfield=ReportAnalysis.GetField((datasetRef.Items[1]).ToString());
                                 // Read from the cache while DataSources is loading, which asks for these
                                 // defaults; loaded on its own otherwise.
                                 DataTable datatable;
                                 if (dataSources == null || !dataSources.TryGetValue(datasetname, out datatable))
                                 {
                                     DataSetType refdataset = ReportAnalysis.GetDataSets(Report).DataSet.FirstOrDefault(s => s.Name == datasetname);
                                     datatable = LoadDataSource(DatabaseFactory.CreateDatabase(), refdataset);
                                     if (dataSources != null) dataSources.Add(datasetname, datatable);
                                 }
                                 // An empty dataset leaves the default null. The parameter still
                                 // gets an entry, so later lookups by name do not throw.
                                 if (datatable.Rows.Count > 0)
                                 {
                                     if (multival)
                                     {
                                         paramval = string.Empty;
                                         foreach (DataRow row in datatable.Rows)
                                         {
                                             // Example: value column rows "A", "B" give "A,B," and
                                             // TrimEnd makes it "A,B". TrimEnd strips every
                                             // trailing comma, so trailing empty values disappear
                                             // as well.
                                             paramval = paramval +Convert.ToString( row[valfield]) + ",";
                                         }
                                         paramval = paramval.TrimEnd(',');
                                     }
                                     else
                                     {
                                         paramval = Convert.ToString(datatable.Rows[0][valfield]);
                                     }
                                 }
                            }
                            // Checked after the dataset reference, so when a default has both, the
                            // literal values replace whatever the dataset gave.
                            ValuesType values=defaultval.Items.FirstOrDefault(s => s.GetType() == typeof(ValuesType)) as ValuesType;
                            if (values != null)
                            {
                                if (multival)
                                {
                                    paramval = string.Empty;
                                    foreach (string val in values.Value)
                                    {
                                        paramval = paramval + val + ",";
                                    }
                                    paramval = paramval.TrimEnd(',');
                                }
                                else
                                {
                                    // A single-valued parameter keeps only the first literal.
                                    paramval = values.Value[0];
                                }
                            }
                        }
                        // Add throws if two report parameters share a name.
                        paramDefaultValues.Add(paramname, paramval);
                    }
                }
                return paramDefaultValues;
            }
        }
        /// <summary>
        /// 生成th或者td开始元素
        /// </summary>
        /// <param name="colspan"></param>
        /// <param name="rowspan"></param>
        /// <param name="contentstr"></param>
        /// <returns></returns>
        private string GetTDStr(object colspan, object rowspan, string contentstr)
        {
            // A null span adds no attribute. Otherwise, for example, a colspan of 3 gives "
            // colspan='3' ".
            string colstr = colspan == null ? string.Empty : " colspan='" + colspan + "' ";
            string rowstr = rowspan == null ? string.Empty : " rowspan='" + rowspan + "' ";
            if (RowIndex <= HeaderRowNum)
            { 
                // The content is inserted as given. Callers HtmlEncode the value first and only
                // then let GetActionStr wrap it in anchor markup.
                return "<th" + colstr + rowstr + ">" + contentstr + "</th>";
            }
            return "<td" + colstr + rowstr + ">" + contentstr + "</td>";
        }
        /// <summary>
        ///根据表达式字符串获取值
        /// <param name="table"></param>
        /// <param name="expression"></param>
        private string GetValueByExpression(string expression, DataTable table)
        {
            // Evaluates an expression over a whole table, as used for header, corner and aggregate
            // cells. Text that does not start with =Sum, =Field or =Avg is returned unchanged, and
            // null returns null. For all three forms an empty table yields an empty string.
            if (expression != null)
            {
                if (expression.StartsWith("=Sum"))
                {
                    if (table.Rows.Count > 0)
                    {
                        // With a field reference, each row's value in that column is parsed as
                        // double and added. Example: 2, 3 and 5 give "10". A DBNull converts to an
                        // empty string and double.Parse throws a FormatException.
                        if (expression.Contains("Fields!"))
                        {
                            expression = ReportAnalysis.GetField(expression);
                            double sum = 0;
                            foreach (DataRow row in table.Rows)
                            {
                                
                                sum =sum + double.Parse(Convert.ToString(row[expression]));
                            }
                            expression = sum.ToString();
                        }
                        else
                        {
                            // Without a field reference, the number ReportAnalysis.GetSumValue
                            // gives is added once per row, so the result is that number times the
                            // row count. Example: 1 over 4 rows gives "4".
                            expression = ReportAnalysis.GetSumValue(expression);
                            double sum = 0;
                            foreach (DataRow row in table.Rows)
                            {
                                sum = sum + double.Parse(expression);
                            }
                            expression = sum.ToString();
                        }
                    }
                    else
                    {
                        expression = string.Empty;
                    }
                }
                else if (expression.StartsWith("=Field"))
                {
                    if (table.Rows.Count > 0)
                    {
                        expression = ReportAnalysis.GetField(expression);
                        // Only the first row is read. A DateTime value is formatted as yyyy-MM-dd.
                        // A DBNull has the type name DBNull, so it takes the other branch and
                        // becomes an empty string.
                        Type type=table.Rows[0][expression].GetType();
                        if (type.Name == "DateTime")
                        {
                            expression = DateTime.Parse(Convert.ToString(table.Rows[0][expression])).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            expression = Convert.ToString(table.Rows[0][expression]);
                        }
                    }
                    else
                    {
                        expression = string.Empty;
                    }
                  
                }
                else if (expression.StartsWith("=Avg"))
                {
                    if (table.Rows.Count > 0)
                    {
                        if (expression.Contains("Fields!"))
                        {
                            expression = ReportAnalysis.GetField(expression);
                            double sum = 0;
                            foreach (DataRow row in table.Rows)
                            {
                                sum = sum + double.Parse(Convert.ToString(row[expression]));
                            }
                            // Mean over all rows. Example: 2, 3 and 5 give 10 / 3, formatted by
                            // double.ToString in the current culture.
                            expression = (sum / table.Rows.Count).ToString();
                        }
                        else
                        {
                            // Without a field reference, the text from GetSumValue is returned as
                            // is, not divided by anything.
                            expression = ReportAnalysis.GetSumValue(expression);
                        }
                    }
                    else
                    {
                        expression = string.Empty;
                    }
                    
                }
            }
            return expression;
        }

        private string GetValueByExpression(string expression, DataTable table,CellWithColGroup column)
        {
            // Narrows the table to the rows of one column-group instance before evaluating the
            // expression. Text not starting with "=" is returned without building a view.
            if (expression != null&&expression.StartsWith("="))
            {
                DataTable datatable = new DataTable();
                if (column.Group.Count > 0)
                {
                    DataView view = new DataView(table);
                    string rowfilter = string.Empty;
                    // Keys and Values are read at the same position i, pairing each list of group
                    // fields with its list of values. Example: fields [Region] and values [North]
                    // give the filter Region='North'. A second pair is joined with AND.
                    for (int i = 0; i < column.Group.Count; i++)
                    {
                        List<string> teams = column.Group.Keys.ElementAt(i);
                        CompareList rows = column.Group.Values.ElementAt(i);
                        for (int j = 0; j < teams.Count; j++)
                        {
                            if (rowfilter != string.Empty)
                                rowfilter += " AND ";
                            // Single quotes are doubled, as DataView filter literals require.
                            // Values are always written as quoted strings because the group values
                            // were collected with Convert.ToString.
                            rowfilter += teams[j]+"='" + rows[j].Replace("'","''")+"'";
                        }
                    }
                    view.RowFilter = rowfilter;
                    datatable = view.ToTable();
                }
                else
                {
                    // A column outside any group uses the whole table.
                    datatable = table;
                }
                return GetValueByExpression(expression, datatable);
            }
            else return expression;
        }

        private string GetValueByExpression(string expression, DataRow dr, CellWithColGroup column)
        {
            // Evaluates an expression for one detail row inside a column-group instance. A Fields!
            // expression yields that row's own value, so Sum and Avg are not aggregated here. A
            // row outside the column's group gets an empty cell.
            if (expression != null && expression.StartsWith("="))
            {
                bool ismatch = true;
                if (column.Group.Count > 0)
                {
                    string rowfilter = string.Empty;
                    for (int i = 0; i < column.Group.Count; i++)
                    {
                        List<string> teams = column.Group.Keys.ElementAt(i);
                        CompareList rows = column.Group.Values.ElementAt(i);
                        for (int j = 0; j < teams.Count; j++)
                        {
                            // Values are compared as strings, the same way RenderColHierarchy
                            // collected them. The break leaves only the inner loop, but ismatch
                            // stays false, so the result is the same.
                            if (Convert.ToString(dr[teams[j]]) != rows[j])
                            {
                                ismatch = false;
                                break;
                            }
                        }
                    }
                }
                // An expression starting with "=" but with none of these prefixes is returned
                // unchanged.
                if (expression.StartsWith("=Sum") || expression.StartsWith("=Field") || expression.StartsWith("=Avg"))
                {
                    if (ismatch)
                    {
                        if (expression.Contains("Fields!"))
                        {
                            expression = ReportAnalysis.GetField(expression);
                            // As in the table overload, a DateTime value is formatted as
                            // yyyy-MM-dd and a DBNull becomes an empty string.
                            Type type = dr[expression].GetType();
                            if (type.Name == "DateTime")
                            {
                                expression = DateTime.Parse(Convert.ToString(dr[expression])).ToString("yyyy-MM-dd");
                            }
                            else
                            {
                                expression = Convert.ToString(dr[expression]);
                            }
                        }
                        else
                        {
                            expression = ReportAnalysis.GetSumValue(expression);
                        }
                    }
                    else
                    {
                        expression = string.Empty;
                    }

                }
            }
            return expression;
        }
        /// <summary>
        /// 获取导航链接字符
        /// </summary>
        /// <param name="actionInfo"></param>
        /// <param name="str"></param>
        /// <param name="data">导航参数字段表达式解析的数据集可以为DataTable或者DataRow</param>
        /// <param name="column">当存在多列的时候，导航参数字段表达式的列范围</param>
        /// <returns></returns>
        private string GetActionStr(ActionInfoType actionInfo, string str, object data, CellWithColGroup column)
        {
            if (!ExportingExcel && !ExportingWord)
            {
                ActionsType actions = ReportAnalysis.GetActions(actionInfo);
                ActionType action = (ActionType)actions.Items[0];
                DrillthroughType drillTrough = ReportAnalysis.GetDrillthrough(action);
                if (drillTrough != null)
                {
                    string drillTroughReportName = Convert.ToString(drillTrough.Items[0]);
                    ParametersType paramters = ReportAnalysis.GetParameters(drillTrough);
                    Dictionary<string, string> dicParams = new Dictionary<string, string>();
                    if (paramters != null)
                    {
                        foreach (ParameterType parameter in paramters.Parameter)
                        {
                            string parametername = parameter.Name;
                            string parameterexpression = ReportAnalysis.GetParamterExpression(parameter);
                            string parametervalue=string.Empty;
                            if (column != null)
                            {
                                if (data is DataRow)
                                {
                                    DataRow datarow = data as DataRow;
                                    parametervalue = GetValueByExpression(parameterexpression, datarow, column);
                                }
                                else if (data is DataTable)
                                {
                                    DataTable datatable = data as DataTable;
                                    parametervalue = GetValueByExpression(parameterexpression, datatable, column);
                                }
                            }
                            else {
                                if (data is DataTable)
                                {
                                    DataTable datatable = data as DataTable;
                                    parametervalue = GetValueByExpression(parameterexpression, datatable);
                                }
                            }
                            dicParams.Add(parametername, parametervalue);
                        }
                    }
                    // The parameters travel to the client script as one JSON object keyed by
                    // parameter name.
                    JavaScriptSerializer jss = new JavaScriptSerializer();
                    string jsonstr =jss.Serialize(dicParams);
                    //"http://server:port?/reportserver"
                    string[] temparys = drillTroughReportName.Split(new char[]{'/'});
                    drillTroughReportName = temparys[temparys.Length-1];
                    // The JSON is HtmlEncoded because it sits inside a double-quoted attribute
                    // inside a single-quoted script string.
                    str ="<a  style='color:Blue;text-decoration:underline;' onclick=\"openLightReportGridViewIframe('" + drillTroughReportName + "','"+HttpUtility.HtmlEncode(jsonstr)+"');\" >" + str + "</a>";
                }
            }
            return str;
        }

        /// <summary>
        /// Renders a body cell whose value is aggregated over a table: the filtered group table in
        /// header-level rows, or the whole tablix table for static rows. The column's group path
        /// narrows the table further.
        /// </summary>
        private string GetCellWithColGroupStr(CellWithColGroup column,DataTable table)
        {
            CellContentsType contents=ReportAnalysis.GetCellContents(column.Cell);
            string contentstr=ReportAnalysis.GetContentExpression(contents);
            object colspan=ReportAnalysis.GetColSpan(contents);
            object rowspan = ReportAnalysis.GetRowSpan(contents);
            contentstr = HttpUtility.HtmlEncode(GetValueByExpression(contentstr, table,column));
            TextboxType textbox=ReportAnalysis.GetTextbox(contents);
            ActionInfoType actionInfo=ReportAnalysis.GetActionInfo(textbox);
            if (actionInfo != null)
            {
                contentstr = GetActionStr(actionInfo, contentstr, table, column);
            }
            return GetTDStr(colspan, rowspan, contentstr);
        }

        /// <summary>
        /// Renders a body cell for one detail row. The cell's column group decides whether the row
        /// contributes a value or an empty cell.
        /// </summary>
        private string GetCellWithColGroupStr(CellWithColGroup column,DataRow dr)
        {
            CellContentsType contents = ReportAnalysis.GetCellContents(column.Cell);
            string contentstr = ReportAnalysis.GetContentExpression(contents);
            contentstr = HttpUtility.HtmlEncode(GetValueByExpression(contentstr, dr, column));
            TextboxType textbox = ReportAnalysis.GetTextbox(contents);
            ActionInfoType actionInfo = ReportAnalysis.GetActionInfo(textbox);
            if (actionInfo != null)
            {
                contentstr = GetActionStr(actionInfo, contentstr, dr, column);
            }
            object colspan = ReportAnalysis.GetColSpan(contents);
            object rowspan = ReportAnalysis.GetRowSpan(contents);
            return GetTDStr(colspan, rowspan, contentstr);
        }
        /// <summary>
        /// Renders a row or column header. The caller supplies the spans it computed from the
        /// hierarchy, so the header's own span settings are not read. The value is evaluated over
        /// the table of the group instance the header belongs to.
        /// </summary>
        private string GetHeaderStr(TablixHeaderType header, DataTable table,int rowspan,int colspan)
        {
            CellContentsType contents = ReportAnalysis.GetCellContents(header);
            string contentstr = ReportAnalysis.GetContentExpression(contents);
            contentstr = HttpUtility.HtmlEncode(GetValueByExpression(contentstr, table));
            TextboxType textbox = ReportAnalysis.GetTextbox(contents);
            ActionInfoType actionInfo = ReportAnalysis.GetActionInfo(textbox);
            if (actionInfo != null)
            {
                contentstr = GetActionStr(actionInfo, contentstr, table, null);
            }
            return GetTDStr(colspan, rowspan, contentstr);
        }
        private string GetStartTrStr()
        {
            // Incremented before the class is chosen, so the first tr of a tablix has RowIndex 1.
            RowIndex++;
            if (RowIndex <= HeaderRowNum)
            {
                return "<tr class='list-header' style='font-weight:bold'>";
            }
            else if ((RowIndex - HeaderRowNum) % 2 == 1)
            {
                return "<tr class='list-even'>";
            }
            return "<tr class='list-odd'>";
        }
        /// <summary>
        /// 获取过滤数值
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private string GetFilterValue(string expression)
        {
            // Resolves a filter or query parameter expression to a string. A Parameters!
            // expression takes its value from the posted form field for that parameter, then from
            // InputParams, then from ParamDefaultValues. Any other text is treated as a literal.
            if (expression==null) return null;
            else if (expression.StartsWith("=Parameters!"))
            {
                string parametername;
                parametername = ReportAnalysis.GetField(expression);
                // The Request indexer returns null when no such field was posted. An empty posted
                // field returns an empty string and does not fall back, so clearing a field in the
                // form clears the filter.
                string filtervalue =Page.Request[GetParameterUniqueID(parametername)];
                if (filtervalue == null)
                {
                    if (InputParams != null && InputParams.Keys.Contains(parametername))
                    {
                        filtervalue = Convert.ToString(InputParams[parametername]);
                    }
                    else
                    {
                        // The indexer throws KeyNotFoundException when the name is not a report
                        // parameter.
                        filtervalue = Convert.ToString(ParamDefaultValues[parametername]);
                    }
                }
                return filtervalue;
            }
            else
            {
                return expression;
            }
        }
        /// <summary>
        /// 生成过滤sql
        /// </summary>
        /// <param name="filters"></param>
        /// <returns></returns>
        private string GetFilterSql(FiltersType filters)
        {
            // Builds DataView RowFilter text, which is not sent to the database. Each clause ends
            // with " AND ", and GetDataSource closes the chain. A filter whose resolved value is
            // null or empty adds nothing, so an unfilled parameter means no filtering. Operators
            // other than those handled below are ignored.
            string filtersql = string.Empty;
            if (filters != null)
            {
                foreach (FilterType filter in filters.Filter)
                {
                    string filterexpression = (filter.Items[0]).ToString();
                    string filterfield = ReportAnalysis.GetField(filterexpression);
                    FilterTypeOperator filteroperator = ReportAnalysis.GetFilterTypeOperator(filter);
                    FilterValuesType filterValues = ReportAnalysis.GetFilterValues(filter);
                    if (filteroperator == FilterTypeOperator.Equal || filteroperator == FilterTypeOperator.GreaterThan || filteroperator == FilterTypeOperator.GreaterThanOrEqual||
                        filteroperator == FilterTypeOperator.LessThan || filteroperator == FilterTypeOperator.LessThanOrEqual || filteroperator == FilterTypeOperator.NotEqual)
                    {
                        // Only the first filter value is used for these comparison operators.
                        string filtervalueexpression = filterValues.FilterValue[0].Value;
                        string operatorstr = string.Empty;
                        switch (filteroperator)
                        {
                            case FilterTypeOperator.Equal:
                                operatorstr = "=";
                                break;
                            case FilterTypeOperator.GreaterThan:
                                operatorstr = ">";
                                break;
                            case FilterTypeOperator.GreaterThanOrEqual:
                                operatorstr = ">=";
                                break;
                            case FilterTypeOperator.LessThan:
                                operatorstr = "<";
                                break;
                            case FilterTypeOperator.LessThanOrEqual:
                                operatorstr = "<=";
                                break;
                            case FilterTypeOperator.NotEqual:
                                operatorstr = "<>";
                                break;
                        }
                        string filtervalue =GetFilterValue(filtervalueexpression);
                        if (!string.IsNullOrEmpty(filtervalue))
                        {
                            // Example: field Year, operator GreaterThan and value 2020 give
                            // "Year>'2020' AND ".
                            filtersql = filtersql + filterfield + operatorstr + "'" + filtervalue.Replace("'", "''") + "' AND ";
                        }
                    }
                    else if (filteroperator == FilterTypeOperator.Like)
                    {
                        string filtervalueexpression = filterValues.FilterValue[0].Value;
                        string filtervalue = GetFilterValue(filtervalueexpression);
                        if (!string.IsNullOrEmpty(filtervalue))
                        {
                            // Example: value ab on Name gives "Name LIKE '%ab%' AND ", a
                            // contains-match.
                            filtersql = filtersql + filterfield + " LIKE '%" + filtervalue.Replace("'", "''") + "%' AND ";
                        }
                    }
                    else if (filteroperator == FilterTypeOperator.between)
                    {
                        string filtervalueexpression = filterValues.FilterValue[0].Value;
                        string filtervalue = GetFilterValue(filtervalueexpression);
                        if (!string.IsNullOrEmpty(filtervalue))
                        {
                            // Each bound is added only if it resolves to a non-empty value, so a
                            // range with only a lower bound still filters.
                            filtersql = filtersql + filterfield + ">='" + filtervalue.Replace("'", "''") + "' AND ";
                        }
                        // With a single filter value, the same value serves as both bounds.
                        string filtervalueexpression1 = filterValues.FilterValue.Count() > 1 ? filterValues.FilterValue[1].Value : filterValues.FilterValue[0].Value;
                        string filtervalue1 = GetFilterValue(filtervalueexpression1);
                        if (!string.IsNullOrEmpty(filtervalue1))
                        {
                            filtersql = filtersql + filterfield + "<='" + filtervalue1.Replace("'", "''") + "' AND ";
                        }
                    }
                    else if (filteroperator == FilterTypeOperator.In)
                    {
                        string filtervalueexpression = filterValues.FilterValue[0].Value;
                        string filtervalue = GetFilterValue(filtervalueexpression);
                        if (!string.IsNullOrEmpty(filtervalue))
                        {
                            // Example: "A,B" on Region gives "(Region='A' OR Region='B' ) AND ".
                            // This matches how multi-value defaults and the multi-select field are
                            // comma-joined.
                            string[] filtervalues=filtervalue.Split(new char[]{','});
                            filtersql += "(";
                            for (int i = 0; i < filtervalues.Length; i++)
                            {
                                if (i != filtervalues.Length - 1)
                                {
                                    filtersql = filtersql + filterfield + "='" + filtervalues[i].Replace("'", "''") + "' OR ";
                                }
                                else
                                {
                                    filtersql = filtersql + filterfield + "='" + filtervalues[i].Replace("'", "''") + "' ";
                                }
                            }
                            filtersql += ") AND ";
                        }
                    }
                }
            }
            return filtersql;
        }
        /// <summary>
        /// 获取网页参数唯一ID
        /// </summary>
        /// <param name="paramName"></param>
        /// <returns></returns>
        private string GetParameterUniqueID(string paramName)
        {
           // The name used for the form field, so it is the key read from Page.Request. UniqueID
           // keeps it distinct when several viewers share a page.
           return this.UniqueID + "_parameter_" + paramName;
        }
        /// <summary>
        /// 获取网页参数客户端ID
        /// </summary>
        /// <param name="paramName"></param>
        /// <returns></returns>
        private string GetParameterClientID(string paramName)
        {
            // Used for element ids and for the keys of scripts that look up the element.
            return this.ClientID + "_parameter_" + paramName;
        }

        /// <summary>
        /// 获取数据源
        /// </summary>
        /// <param name="tablix"></param>
        /// <returns></returns>
        private DataTable GetDataSource(TablixType tablix)
        {
            // The indexer throws if the tablix names a dataset that is not in DataSources.
            string datasetname = ReportAnalysis.GetDataSetName(tablix);
            DataSetType dataset=ReportAnalysis.GetDataSets(Report).DataSet.FirstOrDefault(s=>s.Name==datasetname);
            DataTable datatable = DataSources[datasetname];
            FiltersType datasetfilters = ReportAnalysis.GetFilters(dataset);
            string filters = string.Empty;
            // Dataset filters and tablix filters are concatenated into one AND chain.
            filters += GetFilterSql(datasetfilters);
            FiltersType tablixfilters = ReportAnalysis.GetFilters(tablix);
            filters += GetFilterSql(tablixfilters);
            string sortstr = string.Empty;
            SortExpressionsType sortexpression = ReportAnalysis.GetSortExpressions(tablix);
            if (sortexpression != null)
            {
                sortstr = ReportAnalysis.GetSortStr(sortexpression);
            }
            // Without filters or a sort, the cached table itself is returned, not a copy.
            if (!string.IsNullOrEmpty(filters) || !string.IsNullOrEmpty(sortstr))
            {
                DataView view = new DataView(datatable);
                // Every clause ends with " AND ", so "1=1" closes the chain. With only a sort, the
                // filter is just "1=1".
                view.RowFilter = filters + "1=1";
                view.Sort = sortstr;
                datatable = view.ToTable();
            }
            return datatable;
        }
      /// <summary>
      /// 获取tablix布局的深度和每行的高度
      /// </summary>
      /// <param name="mebers"></param>
      /// <param name="depth"></param>
      /// <param name="rowheaderSizes"></param>
        private void GetMembersDepthSize(TablixMembersType mebers,ref int startDepth,List<float> headerSizes)
        {
            int depth = startDepth;
            List<float> currentheaderSizes1 = new List<float>();
            foreach(TablixMemberType member in mebers.TablixMember)
            {
                List<float> currentheaderSizes = new List<float>();
                int currDepth = startDepth;
                if(member.Items!=null)
                {
                    TablixMembersType childMebers=ReportAnalysis.GetTablixMembers(member);
                    TablixHeaderType header=ReportAnalysis.GetTablixHeader(member);
                    if (header != null)
                    {
                        float widthOrHeight =ReportAnalysis.GetTablixHeaderSize(header);
                        currentheaderSizes.Add(widthOrHeight);
                    }
                    if (childMebers != null)
                    {
                        currDepth++;
                        GetMembersDepthSize(childMebers, ref currDepth,currentheaderSizes);
                    }
                }
                // Strict comparison: a later sibling of equal depth does not replace the branch
                // already chosen.
                if (currDepth > depth)
                {
                    depth = currDepth;
                    currentheaderSizes1 = currentheaderSizes;
                }
            }
            foreach (float size in currentheaderSizes1)
            {
                headerSizes.Add(size);
            }
            startDepth = depth;
        }

        /// <summary>
        /// Registers body column cellIndex as a rendered column. It appends that column's cell from
        /// every body row to the matching RowsWithColGroup entry, together with the group path and
        /// the column width. A grouped column with three group values calls this three times for
        /// the same cellIndex, each time with a different path.
        /// </summary>
        private void SetRowsWithColGroup(Dictionary<List<string>, CompareList> parentgroup,int cellIndex)
        {
            for (int j = 0; j < TablixRows.Items.Count(); j++)
            {
                TablixRowType row = (TablixRowType)TablixRows.Items[j];
                TablixCellsType cells = ReportAnalysis.GetTablixCells(row);
                TablixCellType cell = (TablixCellType)cells.Items[cellIndex];
                TablixColumnType column=(TablixColumnType)TablixColumns.Items[cellIndex];
                // Every row shares the same group dictionary instance. Callers build a new
                // dictionary per group value, so the instances are never changed after this.
                RowsWithColGroup[j].Cells.Add(new CellWithColGroup { Cell = cell,Group=parentgroup,Width=Convert.ToString(column.Items[0]) });
            }
        }
        /// <summary>
        /// 根据member对象生成列的html字符串
        /// </summary>
        /// <param name="member"></param>
        /// <param name="depth"></param>
        /// <param name="span">该列占的单元格个数</param>
        /// <returns></returns>
        private void RenderColHierarchy(List<string> colstrs,ref int groupcolnum,ref int cellIndex, TablixMemberType member, int depth, DataTable table, Dictionary<List<string>, CompareList> parentgroup)
        {
            if (member.Items == null)
            {
                SetRowsWithColGroup(parentgroup, cellIndex);
                groupcolnum = groupcolnum + 1;
                cellIndex=cellIndex + 1;
                return;
            }
            GroupType group = ReportAnalysis.GetGroup(member);
            TablixHeaderType header = ReportAnalysis.GetTablixHeader(member);
            TablixMembersType childMebers = ReportAnalysis.GetTablixMembers(member);
            //处理该表头的单元格个数（跨的行数）
            int currentcellnum = 1;
            if (header != null)
            {
                float widthOrHeight =ReportAnalysis.GetTablixHeaderSize(header);
                float headerWidthOrHeight = ColHeaderSizes[depth];
                // Adds level sizes until they cover the header's own size. Example: level sizes
                // [0.25, 0.25] and a header size of 0.5 give 0.25 < 0.5, then 0.5, so the header
                // spans 2 levels.
                while (headerWidthOrHeight < widthOrHeight)
                {
                    headerWidthOrHeight += ColHeaderSizes[depth+currentcellnum];
                    currentcellnum++;
                }
            }
            // Children start below the levels this header occupies.
            depth = depth + currentcellnum;
            int span = 0;//表示有几列
            if (group == null)
            {
                if (childMebers != null&&childMebers.TablixMember!=null)
                {
                    foreach (TablixMemberType childMember in childMebers.TablixMember)
                    {
                        int childcolnum = 0;
                        RenderColHierarchy(colstrs,ref childcolnum,ref cellIndex, childMember, depth, table, parentgroup);
                        span = span + childcolnum;
                    }
                }
                else
                {
                    // A static member without children stands for exactly one body column.
                    SetRowsWithColGroup(parentgroup, cellIndex);
                    cellIndex = cellIndex + 1;
                    span++;
                }
                if (header != null)
                {
                    // A header with no rendered columns under it is not emitted, since a colspan
                    // of 0 would be meaningless.
                    if (span != 0)
                    {
                        // depth - currentcellnum is the level where this header starts. The
                        // header's rowspan is the number of levels it covers.
                        colstrs[depth - currentcellnum] += GetHeaderStr(header, table, currentcellnum, span);
                    }
                }
            }
            else
            {
                if (group.Items == null)
                {
                    //防止死循环 因为没有分组信息，childMebers还是自己的定义，会不停循环
                }
                else
                {
                    SortExpressionsType sortexpression = ReportAnalysis.GetSortExpressions(member);
                    DataView view = new DataView(table);
                    // The sort decides the left-to-right order of the group instances.
                    view.Sort = ReportAnalysis.GetSortStr(sortexpression);
                    GroupExpressionsType groupexpressions = ReportAnalysis.GetGroupExpressions(group);
                    string[] groups = groupexpressions.GroupExpression;
                    string rowfilter = string.Empty;
                    List<string> teams = new List<string>();
                    foreach (string subgroup in groups)
                    {
                        teams.Add(ReportAnalysis.GetField(subgroup));
                    }
                    List<CompareList> rowtotal = new List<CompareList>();
                    // Collects each distinct combination of group field values once, in sorted
                    // order, using CompareList's equality through Contains. Each combination
                    // becomes one repeated block of columns.
                    foreach (DataRow row in view.ToTable().Rows)
                    {
                        CompareList rows = new CompareList();
                        for (int i = 0; i < teams.Count; i++)
                        {
                            rows.Add(Convert.ToString(row[teams[i]]));
                        }
                        if (!rowtotal.Contains(rows))
                        {
                            rowtotal.Add(rows);
                        }
                    }
                    int currCellIndex = cellIndex;
                    foreach (CompareList rows in rowtotal)
                    {
                        //每个循环重置该变量
                        Dictionary<List<string>, CompareList> currgroup = new Dictionary<List<string>, CompareList>();
                        for (int j = 0; j < parentgroup.Keys.Count; j++)
                        {
                            currgroup.Add(parentgroup.Keys.ElementAt(j), parentgroup.Values.ElementAt(j));
                        }
                        currgroup.Add(teams, rows);
                        string rowfilter1 = string.Empty;
                        for (int i = 0; i < teams.Count; i++)
                        {
                            if (i != 0)
                                rowfilter1 += " AND ";
                            rowfilter1 +=teams[i]+"='" + rows[i].Replace("'", "''") + "'";
                        }
                        // The same view is refiltered for each value. ToTable copies the rows, so
                        // the earlier subtables are unaffected.
                        view.RowFilter = rowfilter1;
                        DataTable temptable = view.ToTable();
                        int tempspan = 0;
                        // Every group instance repeats the same body columns, so each one restarts
                        // from the member's first column.
                        int tempCellIndex = cellIndex;
                        if (childMebers != null && childMebers.TablixMember != null)
                        {
                            foreach (TablixMemberType childMember in childMebers.TablixMember)
                            {
                                int childcolnum = 0;
                                // Children are evaluated over this instance's rows only, and their
                                // group path includes this level.
                                RenderColHierarchy(colstrs,ref childcolnum,ref tempCellIndex, childMember, depth, temptable, currgroup);
                                tempspan = tempspan + childcolnum;
                            }
                            span = span + tempspan;
                        }
                        else
                        {
                            SetRowsWithColGroup(currgroup, tempCellIndex);
                            tempCellIndex = tempCellIndex + 1;
                            tempspan++;
                            span++;
                        }
                        //父表头也跟着设置为tempspan
                        currCellIndex = tempCellIndex;
                        if (header != null)
                        {
                            colstrs[depth - currentcellnum] += GetHeaderStr(header, temptable, currentcellnum, tempspan);
                        }
                    }
                    //group行之后cellIndex前移
                    cellIndex = currCellIndex;
                }
            }
            groupcolnum = groupcolnum+span;
        }
        /// <summary>
        /// 生成没有分组且占了一行的html
        /// </summary>
        /// <param name="member"></param>
        /// <param name="index"></param>
        /// <param name="rownum">该代码会占用几行</param>
        /// <param name="hasGroup"></param>
        /// <param name="table"></param>
        /// <param name="depth"></param>
        /// <returns></returns>
        private StringBuilder RenderNoGroupRow(TablixMemberType member, ref int index,out int rownum,bool hasGroup,DataTable table,int depth)
        {
            rownum = 0;
            StringBuilder htmlstr = new StringBuilder();
            if (member.Items == null)
            {
                if(!hasGroup)
                    htmlstr.Append(GetStartTrStr());
                RowWithColGroup row = RowsWithColGroup[index];
                List<CellWithColGroup> cells = row.Cells;
                for (int i = 0; i < cells.Count(); i++)
                {
                    CellWithColGroup cell = cells[i];
                    // Cells without content items produce no td.
                    if (cell.Cell.Items == null)
                    {
                        continue;
                    }
                    htmlstr.Append(GetCellWithColGroupStr(cell,table));
                }
                // Each body row closes its own tr, including one the caller opened.
                htmlstr.Append("</tr>");
                rownum = rownum + 1;//直接完成一整行+1
                index=index+1;
                return htmlstr;

            }
            TablixHeaderType header = ReportAnalysis.GetTablixHeader(member);
            TablixMembersType childMembers=ReportAnalysis.GetTablixMembers(member);
            StringBuilder childHtmlStr = new StringBuilder();


            if(!hasGroup)
                childHtmlStr.Append(GetStartTrStr());
            //处理该表头的单元格个数（跨的行数）
            int currentcellnum = 1;
            if (header != null)
            {
                //获取表头布局尺寸
                float widthOrHeight = ReportAnalysis.GetTablixHeaderSize(header);
                float headerWidthOrHeight = RowHeaderSizes[depth];
                //布局的尺寸大于表头表达式的长度时向下取1
                while (headerWidthOrHeight < widthOrHeight)
                {
                    headerWidthOrHeight += RowHeaderSizes[depth + currentcellnum];
                    currentcellnum++;
                }
            }
            depth = depth +currentcellnum;
            if (childMembers != null&&childMembers.TablixMember!=null)
            {
                int childrowindex = 0;

                foreach (TablixMemberType childMember in childMembers.TablixMember)
                {
                    // The first child continues the tr that is already open. Each later child
                    // opens a new one.
                    if (childrowindex != 0)
                        htmlstr.Append(GetStartTrStr());
                    if (childMember.Items != null)
                    {
                        int childrownum = 0;
                        // hasGroup is true here because the tr was opened above.
                        htmlstr.Append(RenderNoGroupRow(childMember, ref index,out childrownum,true,table,depth));
                        rownum = rownum + childrownum;//每个childrowindex代码段的行数
                    }
                    else
                    {
                        RowWithColGroup row = RowsWithColGroup[index];
                        List<CellWithColGroup> cells = row.Cells;
                        for (int i = 0; i < cells.Count(); i++)
                        {
                            CellWithColGroup cell = cells[i];
                            if (cell.Cell.Items == null)
                            {
                                continue;
                            }
                            htmlstr.Append(GetCellWithColGroupStr(cell,table));
                        }
                        index = index + 1;
                        htmlstr.Append("</tr>");
                        rownum = rownum + 1;//每个childMember子元素行数
                    }
                    childrowindex++;
                }
            }
            else
            {
                RowWithColGroup row = RowsWithColGroup[index];
                List<CellWithColGroup> cells = row.Cells;
                for (int i = 0; i < cells.Count(); i++)
                {
                    CellWithColGroup cell = cells[i];
                    if (cell.Cell.Items == null)
                    {
                        continue;
                    }
                    htmlstr.Append(GetCellWithColGroupStr(cell,table));
                }
                htmlstr.Append("</tr>");
                rownum = rownum + 1;//直接完成一整行+1
                index = index + 1;
                
            }
            if (header != null)
            {
                // Rowspan is the number of rows produced below the header. Colspan is the number
                // of header levels it covers.
                childHtmlStr.Append(GetHeaderStr(header, table, rownum, currentcellnum));
            }
            childHtmlStr.Append(htmlstr);
            return childHtmlStr;

        }
        /// <summary>
        /// 生成html行
        /// </summary>
        /// <param name="member"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private StringBuilder RenderRowHierarchy(TablixMemberType member, ref int rowindex,ref int grouprownum, int depth, DataTable table, bool hasGroup)
        {
            grouprownum = 0;//一个member元素的行数
            StringBuilder htmlstr = new StringBuilder();
            if (member.Items == null)
            {
                //该函数方法中会有rownum=rownum+1操作
                int noGrouprownum = 0;
                htmlstr.Append(RenderNoGroupRow(member, ref rowindex,out noGrouprownum,hasGroup,table,depth));
                grouprownum = grouprownum + noGrouprownum;
                return htmlstr;
            }
            GroupType group = (GroupType)member.Items.FirstOrDefault(s => s.GetType() == typeof(GroupType));
            if (group == null)
            {
                //该函数方法中会有rownum=rownum+1操作
                int noGrouprownum = 0;
                htmlstr.Append(RenderNoGroupRow(member, ref rowindex,out noGrouprownum,hasGroup,table,depth));
                grouprownum = grouprownum + noGrouprownum;
            }
            else
            {
                if (group.Items == null)
                {
                    TablixMembersType childMebers = ReportAnalysis.GetTablixMembers(member);
                    //tablixmember里没有group的处理方式，按照树形遍历补全
                    int rowindexstart = rowindex;
                    if (childMebers != null)
                    {
                        // The body rows a detail member uses are skipped here, one per child
                        // member or one if there are none. The loop below reads them directly from
                        // rowindexstart.
                        rowindex = rowindex + childMebers.TablixMember.Length;
                    }
                    else
                    {
                        rowindex = rowindex + 1;
                    }
                    int index = 0;
                    // The detail rows in the member's own order, as a grouped member sorts its view.
                    DataView detailview = new DataView(table);
                    detailview.Sort = ReportAnalysis.GetSortStr(ReportAnalysis.GetSortExpressions(member));
                    foreach (DataRow dr in detailview.ToTable().Rows)
                    {
                        if (childMebers != null)
                        {
                            for (int i = 0; i < childMebers.TablixMember.Length; i++)
                            {
                                RowWithColGroup row = RowsWithColGroup[rowindexstart + i];
                                List<CellWithColGroup> cells = row.Cells;
                                if (!hasGroup && i == 0 && index == 0)
                                    htmlstr.Append(GetStartTrStr());
                                for (int j = 0; j < cells.Count(); j++)
                                {
                                    CellWithColGroup cell = cells[j];
                                    if (cell.Cell.Items == null)
                                    {
                                        continue;
                                    }
                                    htmlstr.Append(GetCellWithColGroupStr(cell, dr));
                                }
                                htmlstr.Append("</tr>");
                                grouprownum=grouprownum+1;
                            }
                        }
                        else
                        {
                            // Without child members, the single body row at rowindexstart is
                            // repeated for each data row.
                            RowWithColGroup row = RowsWithColGroup[rowindexstart];
                            List<CellWithColGroup> cells = row.Cells;
                            // Every data row opens its own tr, except the first when the caller
                            // has already opened one.
                            if (!hasGroup || index != 0)
                                htmlstr.Append(GetStartTrStr());
                            for (int j = 0; j < cells.Count(); j++)
                            {
                                CellWithColGroup cell = cells[j];
                                if (cell.Cell.Items == null)
                                {
                                    continue;
                                }
                                htmlstr.Append(GetCellWithColGroupStr(cell, dr));
                            }
                            htmlstr.Append("</tr>");
                            grouprownum++;
                        }
                        index++;
                    }

                }
                else
                {
                    SortExpressionsType sortexpression = ReportAnalysis.GetSortExpressions(member);
                    DataView view = new DataView(table);
                    view.Sort = ReportAnalysis.GetSortStr(sortexpression);
                    GroupExpressionsType groupexpressions = ReportAnalysis.GetGroupExpressions(group);
                    string[] groups = groupexpressions.GroupExpression;
                    string rowfilter = string.Empty;
                    List<string> teams = new List<string>();
                    foreach (string subgroup in groups)
                    {
                        teams.Add(ReportAnalysis.GetField(subgroup));
                    }
                    List<CompareList> rowtotal = new List<CompareList>();
                    // As in the column walk, distinct combinations are kept once each, in sort
                    // order.
                    foreach (DataRow row in view.ToTable().Rows)
                    {
                        CompareList rows = new CompareList();
                        for (int i = 0; i < teams.Count; i++)
                        {
                            rows.Add(Convert.ToString(row[teams[i]]));
                        }
                        if (!rowtotal.Contains(rows))
                        {
                            rowtotal.Add(rows);
                        }
                    }
                    int rowstart = rowindex;
                    int groupindex = 0;

                    TablixHeaderType header = ReportAnalysis.GetTablixHeader(member);
                    //处理该表头的单元格个数（跨的行数）
                    int currentcellnum = 1;
                    if (header != null)
                    {
                        //获取表头布局尺寸
                        float widthOrHeight = ReportAnalysis.GetTablixHeaderSize(header);
                        float headerWidthOrHeight = RowHeaderSizes[depth];
                        //布局的尺寸大于表头表达式的长度时向下取1
                        while (headerWidthOrHeight < widthOrHeight)
                        {
                            headerWidthOrHeight += RowHeaderSizes[depth + currentcellnum];
                            currentcellnum++;
                        }
                    }
                    depth = depth + currentcellnum;
                    foreach (CompareList rows in rowtotal)
                    {
                        // Every group instance reuses the same body rows, so rowindex returns to
                        // the member's start for each value.
                        rowindex = rowstart;
                        string rowfilter1 = string.Empty;
                        for (int i = 0; i < teams.Count; i++)
                        {
                            if (i != 0)
                                rowfilter1 += " AND ";
                            rowfilter1 +=teams[i]+"='" + rows[i].Replace("'", "''") + "'";
                        }
                        view.RowFilter = rowfilter1;
                        DataTable temptable = view.ToTable();
                        // The first group value continues a tr the caller has already opened.
                        // Later values, or any value at the top level, open a new one.
                        if (!hasGroup || groupindex != 0)
                            htmlstr.Append(GetStartTrStr());
                        TablixMembersType childMebers = ReportAnalysis.GetTablixMembers(member);
                        int childindex = 0;
                        StringBuilder rowhtmlstr = new StringBuilder();
                        int grouprowspan = 0;
                        // Assumes a grouped member has child members. If it has none, reading
                        // TablixMember throws.
                        foreach (TablixMemberType childmember in childMebers.TablixMember)
                        {
                            int childgrouprowspan = 0;
                            // Only the first child joins the tr opened above. Later children open
                            // their own.
                            rowhtmlstr.Append(RenderRowHierarchy(childmember, ref rowindex,ref childgrouprowspan, depth, temptable, childindex == 0));
                            grouprowspan = grouprowspan + childgrouprowspan;
                            childindex++;
                        }
                        grouprownum = grouprownum + grouprowspan;
                        if (header != null)
                        {
                            // The header for this value spans every row its children produced.
                            htmlstr.Append(GetHeaderStr(header, temptable, grouprowspan, currentcellnum));
                        }
                        htmlstr.Append(rowhtmlstr);
                        groupindex++;
                    }
                }
            }

            return htmlstr;
        }
        /// <summary>
        /// 生成参数查询界面字符串
        /// </summary>
        /// <returns></returns>
        private StringBuilder RenderParameters()
        {
            StringBuilder parameters = new StringBuilder();
            ReportParametersType reportparameters = ReportAnalysis.GetReportParameters(Report);
            if (reportparameters != null)
            {
                int i = 0;
                int hiddenNum = 0;

                StringBuilder tablerowsstr = new StringBuilder();
                StringBuilder hiddenrowsstr = new StringBuilder();
                for (int j = 0; j < reportparameters.ReportParameter.Count(); j++)
                {
                    StringBuilder rowsstr = new StringBuilder();
                    ReportParameterType parameter = reportparameters.ReportParameter[j];
                    bool hidden = ReportAnalysis.ReportParameterHidden(parameter);
                    bool multival = ReportAnalysis.ReportParameterMultiValue(parameter);
                    string paramname = GetParameterUniqueID(parameter.Name);
                    string paramclientid = GetParameterClientID(parameter.Name);
                    // A tr opens before each even-numbered visible parameter and closes after each
                    // odd-numbered one. Example: with three visible parameters, the first and
                    // third open a row and the second closes the first row.
                    if (i % 2 == 0 && !hidden)
                        rowsstr.Append("<tr>");
                    StringLocIDType stringlocID = ReportAnalysis.GetPrompt(parameter);
                    string paramtitle = stringlocID.Value;
                    rowsstr.Append("<td>" + paramtitle + "</td>");
                    ReportParameterTypeDataType reportdatatype = ReportAnalysis.GetReportParameterTypeData(parameter);
                    ValidValuesType validvalues = ReportAnalysis.GetValidValues(parameter);
                    string paramvalue = this.Page.Request[paramname];
                    if (paramvalue == null)
                    {
                        if (InputParams != null && InputParams.Keys.Contains(parameter.Name))
                        {
                            paramvalue = Convert.ToString(InputParams[parameter.Name]);
                        }
                        else
                        {
                            // Convert.ToString of a null default gives an empty string, so
                            // paramvalue always holds a string below.
                            paramvalue = Convert.ToString(ParamDefaultValues[parameter.Name]);
                        }
                    }
                    if (validvalues != null)
                    {
                        if (multival)
                        {
                            // The hidden input holds the comma-joined selection that is posted
                            // under paramname. The text box is read-only, and the client script
                            // fills it in.
                            rowsstr.AppendFormat(@"<td><input type='hidden' name='{0}' id='{1}' value='{2}'/>
                                                    <input type='text' name='{0}_text' id='{1}_text' title='点击选择多个值' 
                            class='kpms-textbox' style='width:200px' readonly='readonly' />
                          <div id='{0}_divDropDown' style='z-index: 11; border: darkgray 1px solid;
                           position: absolute; background-color: window; display: none; width: 200px; height: 180px;
                           overflow: auto;' onclick='event.cancelBubble=true;'>
                          <table style='background-color: window;' cellspacing='0' cellpadding='0'>", paramname,paramclientid, HttpUtility.HtmlEncode(paramvalue)); 
                            rowsstr.Append("<tr><td><input type='checkbox' value='' /><label>全部</label></td></tr>");
                            DataSetReferenceType dataSetRef = ReportAnalysis.GetDataSetReference(validvalues);
                            // Splits the current value so checkboxes whose value appears in it
                            // start checked. Example: "A,B" checks the boxes for A and B.
                            string[] paramvaluesarray=paramvalue.Split(new char[]{','});
                            if (dataSetRef != null)
                            {
                                // As in the defaults, the items are the dataset name, the value
                                // field and the label field.
                                string datasetname=(dataSetRef.Items[0]).ToString();
                                string valfield = ReportAnalysis.GetField((dataSetRef.Items[1]).ToString());
                                string labelfield = ReportAnalysis.GetField((dataSetRef.Items[2]).ToString());
                                DataTable datatable = DataSources[datasetname];
                                foreach (DataRow dr in datatable.Rows)
                                {
                                    if(paramvaluesarray.Contains(Convert.ToString(dr[valfield])))
                                    {
                                        rowsstr.AppendFormat(@"<tr><td nowrap='nowrap'><input type='checkbox' value='{0}' checked='checked' />
                                                                <label>{1}</label></td></tr>",HttpUtility.HtmlEncode(Convert.ToString(dr[valfield])),HttpUtility.HtmlEncode(Convert.ToString(dr[labelfield])));
                                    }
                                    else
                                    {
                                        rowsstr.AppendFormat(@"<tr><td nowrap='nowrap'><input type='checkbox' value='{0}' />
                                                                        <label>{1}</label></td></tr>", HttpUtility.HtmlEncode(Convert.ToString(dr[valfield])), HttpUtility.HtmlEncode(Convert.ToString(dr[labelfield])));
                                    }
                                }
                            }
                            ParameterValuesType parameterValues=ReportAnalysis.GetParameterValues(validvalues);
                            if (parameterValues != null)
                            {
                                foreach (ParameterValueType parameterValue in parameterValues.ParameterValue)
                                {
                                    string paramval = (parameterValue.Items[0]).ToString();
                                    string paramlabel = (parameterValue.Items[1] as StringLocIDType).Value;
                                    if (paramvaluesarray.Contains(Convert.ToString(paramval)))
                                    {
                                        rowsstr.AppendFormat("<tr><td nowrap='nowrap'><input type='checkbox' value='{0}' checked='checked'/><label>{1}</label></td></tr>", paramval, paramlabel);
                                    }
                                    else
                                    {
                                        rowsstr.AppendFormat("<tr><td nowrap='nowrap'><input type='checkbox' value='{0}' /><label>{1}</label></td></tr>", paramval, paramlabel);
                                    }
                                    
                                }
                            }
                            rowsstr.Append("</table></td><td style='width:10px'></td>");
                            string registerscript = string.Format("setMultiSelect('{0}');", paramclientid);
                            // The script is keyed by client id, so each parameter registers its
                            // setup call once per page.
                            ScriptManager.RegisterStartupScript(this, typeof(LightReportViewer), paramclientid, registerscript, true);
                        }
                        else
                        {
                            rowsstr.Append("<td><select class='kpms-ddl' name='" + paramname + "' id='" + paramclientid + "'  style='width:200px'>");
                            rowsstr.Append("<option value=''><选择一个值></option>");
                            DataSetReferenceType dataSetRef =ReportAnalysis.GetDataSetReference(validvalues);
                            if (dataSetRef != null)
                            {
                                string datasetname=(dataSetRef.Items[0]).ToString();
                                string valfield = ReportAnalysis.GetField((dataSetRef.Items[1]).ToString());
                                string labelfield = ReportAnalysis.GetField((dataSetRef.Items[2]).ToString());
                                DataTable datatable = DataSources[datasetname];
                                foreach (DataRow dr in datatable.Rows)
                                {
                                    // A select option is marked selected only on exact string
                                    // equality with the current value.
                                    if (paramvalue != null && paramvalue == Convert.ToString(dr[valfield]))
                                    {
                                        rowsstr.Append("<option value='" + HttpUtility.HtmlEncode(Convert.ToString(dr[valfield])) + "' selected='selected'>" + HttpUtility.HtmlEncode(Convert.ToString(dr[labelfield])) + "</option>");
                                    }
                                    else
                                    {
                                        rowsstr.Append("<option value='" + HttpUtility.HtmlEncode(Convert.ToString(dr[valfield])) + "'>" + HttpUtility.HtmlEncode(Convert.ToString(dr[labelfield])) + "</option>");
                                    }

                                }
                            }
                            ParameterValuesType parameterValues = ReportAnalysis.GetParameterValues(validvalues);
                            if (parameterValues != null)
                            {
                                foreach (ParameterValueType parameterValue in parameterValues.ParameterValue)
                                {
                                    string paramval = (parameterValue.Items[0]).ToString();
                                    string paramlabel = (parameterValue.Items[1] as StringLocIDType).Value;
                                    if (paramvalue != null && paramvalue == paramval)
                                    {
                                        rowsstr.Append("<option value='" + paramval + "' selected='selected'>" + paramlabel + "</option>");
                                    }
                                    else
                                    {
                                        rowsstr.Append("<option value='" + paramval + "'>" + paramlabel + "</option>");
                                    }
                                }
                            }
                            rowsstr.Append("</select></td><td style='width:10px'></td>");
                        }
                    }
                    else
                    {
                       //默认值
                        if (reportdatatype == ReportParameterTypeDataType.Boolean)
                        {
                            string truechecked = string.Empty;
                            // Case-insensitive comparison. A value other than True or False leaves
                            // both radios unchecked.
                            if (string.Compare(paramvalue, bool.TrueString, true) == 0)
                            {
                                truechecked = "checked='checked'";
                            }
                            string falsechecked = string.Empty;
                            if (string.Compare(paramvalue, bool.FalseString, true) == 0)
                            {
                                falsechecked = "checked='checked'";
                            }
                            rowsstr.Append(" <td><table id='" + paramclientid + "' class='kpms-radio' border='0'><tr>\r\n\t\t                    <td><input id='" + paramclientid + "_0' type='radio' name='" + paramname + "' value='True' " + truechecked + " />\r\n                            <label for='" + paramclientid + "_0'>True</label></td><td>\r\n                            <input id='" + paramclientid + "_1' type='radio' name='" + paramname + "' value='False' " + falsechecked + " />\r\n                            <label for='" + paramclientid + "_1'>False</label></td></tr></table></td><td style='width:10px'></td>");
                        }
                        else if (reportdatatype == ReportParameterTypeDataType.DateTime)
                        {
                            rowsstr.Append("<td><input class='kpms-textbox-date' name='" + paramname + "' id='" + paramclientid + "'type='text'  readonly='readonly'  value='" + HttpUtility.HtmlEncode(paramvalue) + "'></td><td style='width:10px'></td>");

                        }
                        else if (reportdatatype == ReportParameterTypeDataType.Float)
                        {
                            // The regex and errmsg attributes are only markup. Checking them
                            // against input is left to client script.
                            rowsstr.Append("<td><input class='kpms-textbox' regex='^-?([1-9]\\d*|[0])(\\.\\d{1,2})?$' errmsg='“" + paramtitle + "”只能填写数字且最多保留两位小数' name='" + paramname + "' id='" + paramclientid + "'type='text'  style='width:200px' value='" + HttpUtility.HtmlEncode(paramvalue) + "'></td><td style='width:10px'></td>");

                        }
                        else if (reportdatatype == ReportParameterTypeDataType.Integer)
                        {
                            rowsstr.Append("<td><input class='kpms-textbox' regex='(^-?[1-9]\\d*(\\.\\d{1,2})?$)' errmsg='“" + paramtitle + "”只能填写整数' name='" + paramname + "' id='" + paramclientid + "'type='text'  style='width:200px' value='" + HttpUtility.HtmlEncode(paramvalue) + "'></td><td style='width:10px'></td>");

                        }
                        else if (reportdatatype == ReportParameterTypeDataType.String)
                        {
                            rowsstr.Append("<td><input class='kpms-textbox' name='" + paramname + "' id='" + paramclientid + "'type='text'  style='width:200px' value='" + HttpUtility.HtmlEncode(paramvalue) + "'></td><td style='width:10px'></td>");

                        }
                    }

                    if (i % 2 == 1)
                        rowsstr.Append("</tr>");
                    if (!hidden)
                    {
                        i++;//继续存储查询条件参数个数，用来判断可显示的参数行数
                        tablerowsstr.Append(rowsstr);
                    }
                    else
                    {
                        hiddenNum++;
                        hiddenrowsstr.Append(rowsstr);
                    }
                }
                if (hiddenNum > 0)
                {
                    // Hidden parameters are emitted in an invisible table so their fields are
                    // still posted with the form.
                    parameters.Append("<table style='display:none;'><tr>");
                    parameters.Append(hiddenrowsstr);
                    parameters.Append("</tr></table>");
                }
                // The toolbar and the search button appear only when at least one parameter is
                // visible. The button is a plain submit that posts the form again.
                if (i > 0)
                {
                    parameters.Append("<table  cellpadding='0' border='0' style='width:100%;'><tr><td class='tz-toolbar'>");
                    parameters.Append("<table>");
                    parameters.Append(tablerowsstr);
                    parameters.Append("</table></td><td class='tz-toolbar'>");
                    parameters.Append("<input name='" + this.UniqueID + "_btnSearch' id='" + this.ClientID + "_btnSearch' type='submit'  value='查看报表'/>");
                    parameters.Append("</tr></td></table>");
                }
            }
            return parameters;
        }
        /// <summary>
        /// 获取占宽度行HTML
        /// </summary>
        /// <returns></returns>
        protected StringBuilder GetWidthRowStr()
        {
            StringBuilder htmlstr = new StringBuilder();
            htmlstr.Append("<tr class='list-hidden'>");
            htmlstr.Append(GetWidthTds());
            htmlstr.Append(GetWidthTds(RowMebers));
            htmlstr.Append("</tr>");
            return htmlstr;
        }
        private StringBuilder GetWidthTds()
        {
            StringBuilder htmlstr = new StringBuilder();
            if(RowsWithColGroup.Count()>0)
            {
                RowWithColGroup row = RowsWithColGroup[0];
                foreach (CellWithColGroup cell in row.Cells)
                {
                    // The width is the value the column walk copied from the tablix column
                    // definition.
                    htmlstr.Append(string.Format("<td style='min-width: {0}; width: {0};'/>", cell.Width));
                }
            }
            return htmlstr;
        }
        /// <summary>
        /// Follows only the first member at each level and recurses into that member's children.
        /// </summary>
        private StringBuilder GetWidthTds(TablixMembersType rowmembers)
        {
            StringBuilder htmlstr = new StringBuilder();
            if (rowmembers != null)
            {
                if (rowmembers.TablixMember.Count() > 0)
                {
                    TablixMemberType rowmember = rowmembers.TablixMember[0];
                    if (rowmember.Items != null)
                    {
                        TablixHeaderType rowheader = ReportAnalysis.GetTablixHeader(rowmember);
                        if (rowheader != null)
                        {
                            string width = Convert.ToString(rowheader.Items[0]);
                            htmlstr.Append(string.Format("<td style='min-width: {0}; width: {0};'/>", width));
                        }
                        TablixMembersType childrows = ReportAnalysis.GetTablixMembers(rowmember);
                        htmlstr.Append(GetWidthTds(childrows));
                    }
                }
            }
            return htmlstr;
        }

        /// <summary>
        /// Registers a startup call to the superTable jQuery plugin when the tablix fixes its
        /// column or row headers. Settings come from the report's frozen entry whose table name
        /// matches the tablix, ignoring case. Without such an entry, fixedCols is the row depth and
        /// headerRows the column depth when they are non-zero, else 0 and 1. Example: rowdepth 2
        /// and coldepth 0 give fixedCols 2 and headerRows 1.
        /// </summary>
        private void SetFrozen(TablixType tablix, string tablixId, int coldepth, int rowdepth)
        {
            bool fixedColHeaders = ReportAnalysis.FixedColumnHeaders(tablix);
            bool fixedRowHeaders = ReportAnalysis.FixedRowHeaders(tablix);
            if (fixedColHeaders || fixedRowHeaders)
            {
                // Reads the report field directly. By the time Render reaches this point, the
                // Report property has already loaded it.
                List<FrozenParam> frozenparams = ReportAnalysis.GetFrozenParam(report);
                int colnum = 0;
                int rownum = 1;
                string width = "auto";
                string height = "400px";
                FrozenParam param = frozenparams.FirstOrDefault(s => string.Compare(s.Table, tablix.Name, true)==0);
                if (param != null)
                {
                    colnum = param.Col;
                    rownum = param.Row;
                    if (!string.IsNullOrEmpty(param.Width))
                    {
                        width = param.Width;
                    }
                    if (!string.IsNullOrEmpty(param.Height))
                    {
                        height = param.Height;
                    }
                }
                else
                {
                    if (rowdepth != 0)
                        colnum = rowdepth;
                    if (coldepth != 0)
                        rownum = coldepth;
                }
                // A side that is not fixed is forced to 0, even if the frozen entry gives a count.
                if (fixedColHeaders == false)
                    colnum = 0;
                if (fixedRowHeaders == false)
                    rownum = 0;
                // Doubled braces are string.Format escapes for the literal braces of the
                // JavaScript object.
                string removestr = string.Format("$('#{0}').toSuperTable({{ width: '{1}', height: '{2}', fixedCols: {3}, headerRows: {4} }});", tablixId, width, height, colnum, rownum);
                ScriptManager.RegisterStartupScript(this, typeof(LightReportViewer), tablixId, removestr, true);
            }
        }
        private void SetHeaderRowNum(TablixType tablix,int coldepth)
        {
            // A configured header row count for this tablix wins. Otherwise the number of column
            // header levels is used, or 1 when there are none.
            List<HeaderRowNum> headerrownums = ReportAnalysis.GetHeaderRowNum(report);
            HeaderRowNum headerrownum = headerrownums.FirstOrDefault(s => string.Compare(s.Table, tablix.Name, true) == 0);
            if (headerrownum != null)
            {
                HeaderRowNum = headerrownum.Num;
            }
            else if (coldepth > 0)
            {
                HeaderRowNum = coldepth;
            }
            else
            {
                HeaderRowNum = 1;
            }
        }

        private StringBuilder RenderTablix(TablixType tablix, int tablixIndex)
        {
            // Resets the row counter because one viewer renders several tablixes, and each export
            // re-renders one.
            RowIndex = 0;
            // Also serves as the startup script key in SetFrozen, so each tablix registers its own
            // plugin call.
            string tablixId = this.ClientID + "_tablix" + tablixIndex;
            StringBuilder tablixHtmlstr = new StringBuilder();

            tablixHtmlstr.AppendFormat(@"<table class='list' id='{0}'  style='width:100%; height: auto'>", tablixId);
            
            DataTable datatable=GetDataSource(tablix);
            TablixHierarchyType rowHierarchy = ReportAnalysis.GetTablixRowHierarchy(tablix);
            TablixHierarchyType colHierarchy = ReportAnalysis.GetTablixColumnHierarchy(tablix);

            RowMebers =ReportAnalysis.GetTablixMembers(rowHierarchy);
            ColMebers =ReportAnalysis.GetTablixMembers(colHierarchy);

            TablixBodyType tablixBody=ReportAnalysis.GetTablixBody(tablix);
 	        TablixRows = ReportAnalysis.GetTablixRows(tablixBody);
            TablixColumns = ReportAnalysis.GetTablixColumns(tablixBody);
            int colDepth = 0;
            //取回布局的尺寸
            ColHeaderSizes = new List<float>();
            // Sizes and depths are measured before any walk, because both walks index these lists
            // and SetHeaderRowNum needs the column depth before the first tr.
            GetMembersDepthSize(ColMebers,ref colDepth, ColHeaderSizes);
            int rowDepth = 0;
            RowHeaderSizes = new List<float>();
            GetMembersDepthSize(RowMebers, ref rowDepth, RowHeaderSizes);
            SetHeaderRowNum(tablix, colDepth);

            //有分组的行因为嵌套而造成需要输出的表头区域的行数和TablixRows的个数会出现不一致

            //根据表格的表头和布局设置HTML行的个数和具体的CELL对象（这部分对象中含有分组列信息、col或者row布局信息）
            List<string> colHtmlStr = new List<string>();
            RowsWithColGroup = new List<RowWithColGroup>();

            // One entry per body row must exist before the column walk appends cells to them.
            for (int i = 0; i < TablixRows.Items.Count();i++ )
            {
                RowsWithColGroup.Add(new RowWithColGroup());
            }
            // One HTML string per column header level, each filled by RenderColHierarchy and each
            // becoming one header tr below.
            for (int i = 0; i < colDepth; i++)
            {
                colHtmlStr.Add(string.Empty);
            }
            // Shared across all top-level column members, so body columns are consumed strictly
            // left to right.
            int cellIndex = 0;
            for(int i=0;i<ColMebers.TablixMember.Count();i++)
            {
                int groupcolnum = 0;
                int depth = 0;
                // Each top-level member starts with an empty group path and the whole filtered
                // table.
                RenderColHierarchy(colHtmlStr,ref groupcolnum,ref cellIndex, ColMebers.TablixMember[i], depth, datatable, new Dictionary<List<string>, CompareList>());
            }
            //设置每个表头
            int rownum = 0;
            TablixCornerType corner = ReportAnalysis.GetTablixCorner(tablix);
            foreach (string htmlstr in colHtmlStr)
            {
                tablixHtmlstr.Append(GetStartTrStr());
                if (corner != null)
                {
                    TablixCornerRowsType cornerRows=ReportAnalysis.GetTablixCornerRows(corner);
                    // Corner rows are matched to header rows by position. Header rows past the
                    // last corner row get no corner cells.
                    if (cornerRows.Items.Count() > rownum)
                    {
                        TablixCornerRowType cornerRow = (TablixCornerRowType)cornerRows.Items[rownum];
                        foreach (TablixCornerCellType cornerCell in cornerRow.Items)
                        {
                            if (cornerCell.Items != null)
                            {
                                CellContentsType cellContents = (CellContentsType)cornerCell.Items.FirstOrDefault(s => s.GetType() == typeof(CellContentsType));
                                string contentstr = ReportAnalysis.GetContentExpression(cellContents);
                                contentstr = HttpUtility.HtmlEncode(GetValueByExpression(contentstr, datatable));
                                object colspan = ReportAnalysis.GetColSpan(cellContents);
                                object rowspan = ReportAnalysis.GetRowSpan(cellContents);
                                tablixHtmlstr.Append(GetTDStr(colspan, rowspan, contentstr)); 
                            }
                        }
                    }
                }
                tablixHtmlstr.Append(htmlstr);
                tablixHtmlstr.Append("</tr>");
                rownum++;
            }
            // Shared across top-level row members, so each member continues at the next unused
            // body row.
            int rowindex = 0;
            foreach(TablixMemberType rowmember in RowMebers.TablixMember)
            {
                int grouprownum=0;
                int depth=0;
                tablixHtmlstr.Append(RenderRowHierarchy(rowmember, ref rowindex, ref grouprownum,depth, datatable, false));
            }
            // The width row and footer appear only on the page, not in exported files.
            if (!ExportingExcel && !ExportingWord)
            {
                tablixHtmlstr.Append(GetWidthRowStr());
                tablixHtmlstr.Append(TablixFooter(tablix,tablixIndex,rowDepth));
            }
            tablixHtmlstr.Append("</table><br />");
            // Called after the HTML is built because it needs the depths measured above.
            SetFrozen(tablix, tablixId,colDepth,rowDepth);
            return tablixHtmlstr;
        }
        /// <summary>
        /// Builds a footer whose single cell spans the row header depth plus the body cells of the
        /// first row. The cell holds Excel and Word export links. Each link's onclick first writes
        /// the tablix index into the hidden field, then its href runs the postback of the matching
        /// hidden LinkButton.
        /// </summary>
        private StringBuilder TablixFooter(TablixType tablix,int tablixIndex,int rowdepth)
        {
            StringBuilder htmlstr = new StringBuilder();
            int total = rowdepth;
            if (RowsWithColGroup.Count() > 0)
            {
                total = total + RowsWithColGroup[0].Cells.Count();
            }
            htmlstr.AppendFormat("<tfoot><tr class='list-footer' align='right'><td colspan='{0}'>", total);
            string exportstr=string.Format(@"<a type='image' name='{0}' id='{1}' title='导出Excel'class='btn-img-p' href=""javascript:{6}"" onclick=""$('#{8}').val('{9}')"" style='border-width: 1px;border-style: solid;'  ><image src='{2}'></image></a><a type='image' name='{3}' id='{4}'
                                    title='导出Word' class='btn-img-p'  style='border-width: 1px;border-style: solid;' href=""javascript:{7}"" onclick=""$('#{8}').val('{9}')""><image src='{5}'></image></a>&nbsp&nbsp&nbsp", this.UniqueID + "_BtnExcel"+tablixIndex,
                                     this.ClientID + "_BtnExcel"+tablixIndex,
                                     this.ResolveUrl("~/Themes/Images/ico_excel.gif"), 
                                    this.UniqueID + "_BtnWord"+tablixIndex,
                                     this.ClientID + "_BtnWord" + tablixIndex, 
                                     this.ResolveUrl("~/Themes/Images/ico_word.gif"),
                                     Page.ClientScript.GetPostBackEventReference(btnExportExcel, ""), 
                                     Page.ClientScript.GetPostBackEventReference(btnExportWord, ""),
                                     hiExportIndex.ClientID,
                                     tablixIndex
                                     );
            htmlstr.Append(exportstr);
            htmlstr.Append("</td></tr></tfoot>");
            return htmlstr;
        }

        /// <summary>
        /// Creates the child controls in OnInit so they exist before postback events are raised,
        /// letting their Click handlers fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ScriptManager scriptmanager = ScriptManager.GetCurrent(this.Page);
            // btnExport_Click compares the sender's ID against this pattern to tell Excel from
            // Word.
            btnExportExcel.ID = this.ID + "_BtnExcel";
            btnExportExcel.Click += new EventHandler(btnExport_Click);
            btnExportExcel.Style.Add(HtmlTextWriterStyle.Display, "none");
            // Registered as full postback controls, because a partial update cannot deliver the
            // file download that btnExport_Click writes.
            if (scriptmanager != null)
                scriptmanager.RegisterPostBackControl(btnExportExcel);
            Controls.Add(btnExportExcel);


            btnExportWord.ID = this.ID + "_BtnWord";
            btnExportWord.Click += new EventHandler(btnExport_Click);
            btnExportWord.Style.Add(HtmlTextWriterStyle.Display, "none");
            if (scriptmanager != null)
                scriptmanager.RegisterPostBackControl(btnExportWord);
            Controls.Add(btnExportWord);

            hiExportIndex.ID = this.ID+"_TablixIndex";
            Controls.Add(hiExportIndex);

            // The refresh button is rendered by RendBtnRefresh, not by RenderChildren.
            btnRefresh.ID = this.ID+"_Refresh";
            btnRefresh.CssClass = "kpms-button";
            btnRefresh.Click += new EventHandler(btnRefresh_Click);
            
            HtmlGenericControl span = new HtmlGenericControl()
            {
                TagName="span",
                InnerText="刷新报表"
            };
            span.Style.Add(HtmlTextWriterStyle.Color, "blue");
            span.Style.Add(HtmlTextWriterStyle.TextDecoration, "underline");
            btnRefresh.Controls.Add(span);
            Controls.Add(btnRefresh);
        }
        protected override void OnPreRender(EventArgs e)
        {
            // The client script that defines openLightReportGridViewIframe, used by drillthrough
            // links.
            this.Page.ClientScript.RegisterClientScriptResource(typeof(LightReportViewer), "Belbeto.Portal.UI.Controls.Resources.Script.lightreportgridview.js");
            bool hassupertableCSS = false;
            // Looks for a link a previous viewer added, so the stylesheet is added to the header
            // only once per page.
            foreach (Control headerControl in this.Page.Header.Controls)
            {
                if (headerControl.ID == superTableCss)
                {
                    hassupertableCSS = true;
                    break;
                }
            }
            if (!hassupertableCSS)
            {
                String superTableCssURL = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Style.superTable.css");
                HtmlLink link = new HtmlLink();
                link.ID = superTableCss;
                link.Attributes.Add("href", superTableCssURL);
                link.Attributes.Add("type", "text/css");
                link.Attributes.Add("rel", "stylesheet");
                this.Page.Header.Controls.Add(link);
            }
            // The superTable plugin scripts used by the startup calls registered in SetFrozen.
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.jquery.superTable.js");
            this.Page.ClientScript.RegisterClientScriptResource(this.GetType(), "Belbeto.Portal.UI.Controls.Resources.Script.superTable.js");

            base.OnPreRender(e);
        }
        private void RendBtnRefresh(HtmlTextWriter writer)
        {
            writer.Write("<table class='tz-table'><tr><td style='padding-right:15px'>");
            btnRefresh.RenderControl(writer);
            writer.Write("</td></tr></table>");

        }
        /// <summary>
        /// Each part is built fully before it is written. If anything throws, the exception message
        /// replaces the rest of the parameters and tablix output. Child controls are rendered
        /// afterwards in any case, so the hidden export buttons and index field are still on the
        /// page.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            RendBtnRefresh(writer);
            try
            {
                writer.Write(RenderParameters());
                List<TablixType> tablices = ReportAnalysis.GetTablixs(Report);
                int i = 0;
                foreach (TablixType tablix in tablices)
                {
                    writer.Write(RenderTablix(tablix,i));
                    i++;
                }
            }
            catch (Exception ex)
            {
                writer.Write(ex.Message);
            }
            RenderChildren(writer);
        }
        /// <summary>
        /// Renders only the export buttons and the index field. The refresh button is written
        /// earlier by RendBtnRefresh, so rendering all Controls here would output it twice.
        /// </summary>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            btnExportExcel.RenderControl(writer);
            btnExportWord.RenderControl(writer);
            hiExportIndex.RenderControl(writer);
        }
        /// <summary>
        /// Sets the export flag, then re-renders only the tablix whose index the footer link
        /// stored. The HTML is converted to an .xlsx or .docx stream and written as an attachment.
        /// Because the flag is set before RenderTablix, the HTML has no drillthrough links, width
        /// row or footer.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            LinkButton btnExport = sender as LinkButton;
            string extensionType = null;
            if (btnExport.ID == this.ID + "_BtnExcel")
                ExportingExcel = true;
            else
                ExportingWord = true;

            if (ExportingExcel)
                extensionType =".xlsx";
            else
                extensionType = ".docx";


            

            Page.Response.ClearContent();
            // The file name is the current date as yyyy-MM-dd plus the extension.
            string fileName=DateTime.Now.ToString("yyyy-MM-dd");
            Page.Response.AddHeader("content-disposition",
                "attachment; filename=" + HttpUtility.UrlEncode(fileName)+extensionType);
            Page.Response.ContentEncoding = Encoding.UTF8;
            Page.Response.ContentType = "application/octet-stream";
            Page.Response.Charset = Encoding.UTF8.WebName;

            MemoryStream memoryStream =null;

            // int.Parse throws if the hidden field is empty or not a number.
            int tablixIndex=int.Parse(hiExportIndex.Value);
            List<TablixType> tablices=ReportAnalysis.GetTablixs(Report);
            string html=RenderTablix(tablices[tablixIndex], tablixIndex).ToString();
            if (ExportingExcel)
            {
                memoryStream = ExcelHelper.ExportToExcel(html);
            }
            else
                memoryStream = WordHelper.ExportToWord(html);
            using (memoryStream)
            {
                Page.Response.BinaryWrite(memoryStream.ToArray());
            }

            Page.Response.Flush();
            // Ends the response so that normal page rendering does not follow the file bytes.
            Page.Response.End();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Drops the cached report definition and clears ReportBuilder's cache. Click events
            // run before Render, so this request already renders the definition fetched again by
            // name.
            report = null;
            ReportBuilder.ClearCache();
        }
    }
}
