/*
 * Reads a deserialized RDL Report object model and returns typed pieces of it to the report
 * viewer. Most child elements are stored as object arrays, so lookups go through two private
 * GetItem helpers: one picks the first entry of a given runtime type, and the other scans a
 * parallel choice-name array for a named entry. The public methods keep no state and chain
 * together: a caller walks from Report to Tablix, then to members, cells, textboxes and actions,
 * each step taking the previous result. Helpers also turn expressions into field names, aggregate
 * arguments, DataView sort strings and point sizes, and split custom properties into FrozenParam
 * and HeaderRowNum records.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Belbeto.RS
{
    /// <summary>
    /// 报表定义（RDL）的解析：从 Report 对象模型中取出数据集、参数、Tablix 布局、筛选、排序与分组，
    /// 以及表达式（=Fields!X.Value、=Parameters!P.Value、=Sum(...) 等）中的字段名与值。
    /// 元素不存在时返回 null（布尔值返回 false），由调用方判断。
    /// </summary>
    public static class ReportAnalysis
    {
        /// <summary>
        /// 报表自定义属性名：冻结表头参数
        /// </summary>
        public const string FrozenParamProperty = "FrozenParam";
        /// <summary>
        /// 报表自定义属性名：表头行数
        /// </summary>
        public const string HeaderRowNumProperty = "HeaderRowNum";

        /// <summary>
        /// Captures the identifier after Fields! or Parameters!, so =Sum(Fields!Amount.Value)
        /// yields Amount; GetField uses only the first match.
        /// </summary>
        private static readonly Regex fieldRegex = new Regex(@"(?:Fields|Parameters)!(\w+)", RegexOptions.Compiled);
        /// <summary>
        /// Matches a number with an optional sign and decimal point, then an optional unit of in,
        /// cm, mm, pt or pc, case-insensitive. Text with an exponent or another unit such as px
        /// does not match.
        /// </summary>
        private static readonly Regex sizeRegex = new Regex(@"^\s*(-?[0-9]*\.?[0-9]+)\s*(in|cm|mm|pt|pc)?\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        #region 通用

        /// <summary>
        /// Returns the first element of items whose runtime type is T, or null when items is null
        /// or nothing matches; later entries of the same type are ignored.
        /// </summary>
        private static T GetItem<T>(object[] items) where T : class
        {
            if (items == null) return null;
            return items.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// For choice-identified arrays, names[i] is the element name of items[i]. Returns the
        /// first item whose name equals name, scanning only up to the shorter array's length.
        /// Returns null when either array is null or nothing matches.
        /// </summary>
        private static object GetItem<TChoice>(object[] items, TChoice[] names, TChoice name)
        {
            if (items == null || names == null) return null;
            for (int i = 0; i < items.Length && i < names.Length; i++)
            {
                if (EqualityComparer<TChoice>.Default.Equals(names[i], name))
                    return items[i];
            }
            return null;
        }

        /// <summary>
        /// Converts the value to text and returns true only for "true", ignoring case and
        /// surrounding whitespace; null, empty, "1" or "yes" give false, while a boxed bool true
        /// gives "True" and so true.
        /// </summary>
        private static bool ParseBool(object value)
        {
            string text = Convert.ToString(value);
            if (string.IsNullOrEmpty(text)) return false;
            return string.Compare(text.Trim(), "true", StringComparison.OrdinalIgnoreCase) == 0;
        }

        #endregion

        #region 表达式

        /// <summary>
        /// 取表达式中的字段名或参数名：=Fields!Name.Value、=Sum(Fields!Amount.Value)、=Parameters!P.Value
        /// 分别得到 Name、Amount、P；不是表达式的（如 DataSetReference 的 ValueField）原样返回。
        /// </summary>
        public static string GetField(string expression)
        {
            if (expression == null) return null;
            // The match may start anywhere in the text, so a leading = or an enclosing aggregate
            // call is skipped. With several references, as in =Fields!A.Value+Fields!B.Value, only
            // A is returned.
            Match match = fieldRegex.Match(expression);
            if (match.Success)
                return match.Groups[1].Value;
            // When there is no Fields! or Parameters! reference, the text comes back trimmed but
            // otherwise unchanged.
            return expression.Trim();
        }

        /// <summary>
        /// 取聚合表达式括号中的值：=Sum(1) 得到 1；没有括号时取 = 之后的文本。
        /// </summary>
        public static string GetSumValue(string expression)
        {
            if (expression == null) return null;
            // The first ( and the last ) bound the argument, so nested calls keep their inner
            // parentheses: =Sum(CInt(Fields!X.Value)) gives CInt(Fields!X.Value).
            int start = expression.IndexOf('(');
            int end = expression.LastIndexOf(')');
            if (start >= 0 && end > start)
                return expression.Substring(start + 1, end - start - 1).Trim();
            // With no parenthesis pair, or a ) before the (, leading = characters are stripped, so
            // =42 gives 42.
            return expression.TrimStart('=').Trim();
        }

        #endregion

        #region 数据集与参数

        /// <summary>
        /// 报表的数据集；没有时为空集合
        /// </summary>
        public static DataSetsType GetDataSets(Report report)
        {
            // The report must not be null. A missing list comes back as a fresh wrapper with an
            // empty array, so callers can iterate DataSet without a null check.
            if (report.DataSets == null || report.DataSets.DataSet == null)
                return new DataSetsType { DataSet = new DataSetType[0] };
            return report.DataSets;
        }

        /// <summary>
        /// 查询的命令文本（SQL）
        /// </summary>
        public static string GetQuerySql(QueryType query)
        {
            if (query == null) return null;
            // DataSourceName, CommandType and CommandText are all strings, so the lookup goes by
            // element name, not by type.
            return GetItem(query.Items, query.ItemsElementName, QueryItemsChoiceType.CommandText) as string;
        }

        /// <summary>
        /// 数据集的筛选器
        /// </summary>
        public static FiltersType GetFilters(DataSetType dataset)
        {
            if (dataset == null) return null;
            // Items also holds the Query; picking by type returns the FiltersType, or null when
            // the dataset has no filters.
            return GetItem<FiltersType>(dataset.Items);
        }

        /// <summary>
        /// 报表参数
        /// </summary>
        public static ReportParametersType GetReportParameters(Report report)
        {
            // Unlike GetDataSets, a missing parameter list gives null here, so callers must check.
            if (report.ReportParameters == null || report.ReportParameters.ReportParameter == null)
                return null;
            return report.ReportParameters;
        }

        /// <summary>
        /// 参数是否多值
        /// </summary>
        public static bool ReportParameterMultiValue(ReportParameterType parameter)
        {
            // Looked up by element name in the parameter's choice array; a missing MultiValue
            // element parses as false.
            return ParseBool(GetItem(parameter.Items, parameter.ItemsElementName, ReportParameterItemsChoiceType.MultiValue));
        }

        /// <summary>
        /// 参数是否隐藏
        /// </summary>
        public static bool ReportParameterHidden(ReportParameterType parameter)
        {
            // Same lookup as MultiValue; a missing Hidden element means the parameter is shown.
            return ParseBool(GetItem(parameter.Items, parameter.ItemsElementName, ReportParameterItemsChoiceType.Hidden));
        }

        /// <summary>
        /// 参数提示；未定义提示时以参数名作提示
        /// </summary>
        public static StringLocIDType GetPrompt(ReportParameterType parameter)
        {
            StringLocIDType prompt = GetItem(parameter.Items, parameter.ItemsElementName, ReportParameterItemsChoiceType.Prompt) as StringLocIDType;
            // A prompt with empty text counts as missing. A new StringLocIDType holding the
            // parameter name is returned instead, so the result is never null.
            if (prompt == null || string.IsNullOrEmpty(prompt.Value))
                return new StringLocIDType { Value = parameter.Name };
            return prompt;
        }

        /// <summary>
        /// 参数的数据类型；未定义时为 String
        /// </summary>
        public static ReportParameterTypeDataType GetReportParameterTypeData(ReportParameterType parameter)
        {
            object dataType = GetItem(parameter.Items, parameter.ItemsElementName, ReportParameterItemsChoiceType.DataType);
            // The type check covers both a missing entry and an entry of another type; in either
            // case String is returned.
            if (dataType is ReportParameterTypeDataType)
                return (ReportParameterTypeDataType)dataType;
            return ReportParameterTypeDataType.String;
        }

        /// <summary>
        /// 参数的可用值
        /// </summary>
        public static ValidValuesType GetValidValues(ReportParameterType parameter)
        {
            return GetItem<ValidValuesType>(parameter.Items);
        }

        /// <summary>
        /// 可用值所引用的数据集
        /// </summary>
        public static DataSetReferenceType GetDataSetReference(ValidValuesType validValues)
        {
            if (validValues == null) return null;
            // Set only for dataset-driven valid values; null when the list is fixed or absent.
            return GetItem<DataSetReferenceType>(validValues.Items);
        }

        /// <summary>
        /// 固定的可用值列表
        /// </summary>
        public static ParameterValuesType GetParameterValues(ValidValuesType validValues)
        {
            if (validValues == null) return null;
            ParameterValuesType values = GetItem<ParameterValuesType>(validValues.Items);
            // For an empty ParameterValues element, the empty array is written onto the
            // deserialized object itself, so later reads of the same model see it too.
            if (values != null && values.ParameterValue == null)
                values.ParameterValue = new ParameterValueType[0];
            return values;
        }

        #endregion

        #region 筛选、排序、分组

        /// <summary>
        /// 筛选运算符；未定义时为 Equal
        /// </summary>
        public static FilterTypeOperator GetFilterTypeOperator(FilterType filter)
        {
            // Scans by hand because FilterTypeOperator is an enum, and GetItem<T> requires a
            // reference type; the first operator found wins.
            if (filter.Items != null)
            {
                foreach (object item in filter.Items)
                {
                    if (item is FilterTypeOperator)
                        return (FilterTypeOperator)item;
                }
            }
            return FilterTypeOperator.Equal;
        }

        /// <summary>
        /// 筛选值
        /// </summary>
        public static FilterValuesType GetFilterValues(FilterType filter)
        {
            // The filter must not be null; returns null when it has no FilterValues element.
            return GetItem<FilterValuesType>(filter.Items);
        }

        /// <summary>
        /// Tablix 的排序表达式
        /// </summary>
        public static SortExpressionsType GetSortExpressions(TablixType tablix)
        {
            return tablix.SortExpressions;
        }

        /// <summary>
        /// 层次结构成员（分组）的排序表达式
        /// </summary>
        public static SortExpressionsType GetSortExpressions(TablixMemberType member)
        {
            // Member-level sort expressions sit among the member's Items, unlike the Tablix-level
            // ones, which are a direct field.
            return GetItem<SortExpressionsType>(member.Items);
        }

        /// <summary>
        /// 排序表达式转为 DataView.Sort 的写法，如 "[Name] ASC,[Amount] DESC"；没有排序时为空串
        /// </summary>
        public static string GetSortStr(SortExpressionsType sortExpressions)
        {
            // A null list gives an empty string, which DataView.Sort treats as no sort.
            if (sortExpressions == null || sortExpressions.SortExpression == null)
                return string.Empty;
            StringBuilder sort = new StringBuilder();
            foreach (SortExpressionType expression in sortExpressions.SortExpression)
            {
                // Only the first field or parameter name in each expression is used, so
                // =Fields!A.Value & Fields!B.Value sorts by A alone.
                string field = GetField(expression.Value);
                // Empty names are skipped without adding a comma.
                if (string.IsNullOrEmpty(field))
                    continue;
                if (sort.Length > 0)
                    sort.Append(",");
                // Brackets quote the column name for DataView, and a ] inside the name is escaped
                // with a backslash.
                sort.Append("[").Append(field.Replace("]", "\\]")).Append("]");
                // The order is DESC only when Direction was present in the XML and set to
                // Descending, otherwise ASC. For example, Name ascending plus Amount descending
                // gives [Name] ASC,[Amount] DESC.
                sort.Append(expression.DirectionSpecified && expression.Direction == SortExpressionTypeDirection.Descending ? " DESC" : " ASC");
            }
            return sort.ToString();
        }

        /// <summary>
        /// 成员的分组
        /// </summary>
        public static GroupType GetGroup(TablixMemberType member)
        {
            // Returns null when the member has no Group element; the member must not be null.
            return GetItem<GroupType>(member.Items);
        }

        /// <summary>
        /// 分组表达式
        /// </summary>
        public static GroupExpressionsType GetGroupExpressions(GroupType group)
        {
            if (group == null) return null;
            GroupExpressionsType expressions = GetItem<GroupExpressionsType>(group.Items);
            // An empty GroupExpressions element gets an empty array written onto the model object
            // in place.
            if (expressions != null && expressions.GroupExpression == null)
                expressions.GroupExpression = new string[0];
            return expressions;
        }

        #endregion

        #region Tablix

        /// <summary>
        /// 报表中的全部 Tablix（含矩形中的），按定义顺序
        /// </summary>
        public static List<TablixType> GetTablixs(Report report)
        {
            // Collects from the RDL 2008 Body first, then from each report section in order; a
            // report with both contributes Tablixes from both.
            List<TablixType> tablixs = new List<TablixType>();
            if (report.Body != null)
                CollectTablixs(report.Body.ReportItems, tablixs);
            if (report.ReportSections != null)
            {
                foreach (ReportSectionType section in report.ReportSections)
                {
                    // Null sections and sections without a body are skipped.
                    if (section != null && section.Body != null)
                        CollectTablixs(section.Body.ReportItems, tablixs);
                }
            }
            return tablixs;
        }

        /// <summary>
        /// Depth-first walk in item order: Tablixes are added as found and rectangles are searched
        /// recursively. Items of any other type, including whatever sits inside a Tablix's cells,
        /// are not visited.
        /// </summary>
        private static void CollectTablixs(ReportItemsType reportItems, List<TablixType> tablixs)
        {
            if (reportItems == null || reportItems.Items == null) return;
            foreach (object item in reportItems.Items)
            {
                if (item is TablixType)
                    tablixs.Add((TablixType)item);
                else if (item is RectangleType)
                    CollectTablixs(((RectangleType)item).ReportItems, tablixs);
            }
        }

        /// <summary>
        /// Tablix 所用数据集的名称
        /// </summary>
        public static string GetDataSetName(TablixType tablix)
        {
            return tablix.DataSetName;
        }

        /// <summary>
        /// Tablix 的筛选器
        /// </summary>
        public static FiltersType GetFilters(TablixType tablix)
        {
            return tablix.Filters;
        }

        /// <summary>
        /// 是否固定列表头（滚动时表头行不动）
        /// </summary>
        public static bool FixedColumnHeaders(TablixType tablix)
        {
            // The attribute is read as text and counts as set only for a case-insensitive "true".
            return ParseBool(tablix.FixedColumnHeaders);
        }

        /// <summary>
        /// 是否固定行表头（滚动时表头列不动）
        /// </summary>
        public static bool FixedRowHeaders(TablixType tablix)
        {
            return ParseBool(tablix.FixedRowHeaders);
        }

        /// <summary>
        /// 行层次结构
        /// </summary>
        public static TablixHierarchyType GetTablixRowHierarchy(TablixType tablix)
        {
            return tablix.TablixRowHierarchy;
        }

        /// <summary>
        /// 列层次结构
        /// </summary>
        public static TablixHierarchyType GetTablixColumnHierarchy(TablixType tablix)
        {
            return tablix.TablixColumnHierarchy;
        }

        /// <summary>
        /// Tablix 主体
        /// </summary>
        public static TablixBodyType GetTablixBody(TablixType tablix)
        {
            return tablix.TablixBody;
        }

        /// <summary>
        /// 主体的行
        /// </summary>
        public static TablixRowsType GetTablixRows(TablixBodyType body)
        {
            // A missing body or TablixRows element yields an empty rows object rather than null. A
            // null Items array on a real element is replaced in place on the model.
            TablixRowsType rows = body == null ? null : GetItem<TablixRowsType>(body.Items);
            if (rows == null)
                rows = new TablixRowsType();
            if (rows.Items == null)
                rows.Items = new object[0];
            return rows;
        }

        /// <summary>
        /// 主体的列
        /// </summary>
        public static TablixColumnsType GetTablixColumns(TablixBodyType body)
        {
            // Same null handling as GetTablixRows: the result is never null, and neither is its
            // Items array.
            TablixColumnsType columns = body == null ? null : GetItem<TablixColumnsType>(body.Items);
            if (columns == null)
                columns = new TablixColumnsType();
            if (columns.Items == null)
                columns.Items = new object[0];
            return columns;
        }

        /// <summary>
        /// 主体行的单元格
        /// </summary>
        public static TablixCellsType GetTablixCells(TablixRowType row)
        {
            // The row must not be null; returns null when the row has no TablixCells element.
            return GetItem<TablixCellsType>(row.Items);
        }

        /// <summary>
        /// Tablix 左上角
        /// </summary>
        public static TablixCornerType GetTablixCorner(TablixType tablix)
        {
            return tablix.TablixCorner;
        }

        /// <summary>
        /// Tablix 左上角的行
        /// </summary>
        public static TablixCornerRowsType GetTablixCornerRows(TablixCornerType corner)
        {
            // Unlike the body in GetTablixRows, the corner must not be null; missing rows become
            // an empty object.
            TablixCornerRowsType rows = GetItem<TablixCornerRowsType>(corner.Items);
            if (rows == null)
                rows = new TablixCornerRowsType();
            if (rows.Items == null)
                rows.Items = new object[0];
            return rows;
        }

        /// <summary>
        /// 层次结构的顶层成员；没有成员时为空集合
        /// </summary>
        public static TablixMembersType GetTablixMembers(TablixHierarchyType hierarchy)
        {
            // Never returns null: a missing hierarchy or TablixMembers element becomes an empty
            // member array, so callers can loop directly.
            TablixMembersType members = hierarchy == null ? null : GetItem<TablixMembersType>(hierarchy.Items);
            if (members == null)
                members = new TablixMembersType();
            if (members.TablixMember == null)
                members.TablixMember = new TablixMemberType[0];
            return members;
        }

        /// <summary>
        /// 成员的子成员；没有时为 null
        /// </summary>
        public static TablixMembersType GetTablixMembers(TablixMemberType member)
        {
            // Unlike the hierarchy overload, this returns null for a member without children, so
            // callers must check.
            return GetItem<TablixMembersType>(member.Items);
        }

        /// <summary>
        /// 成员的表头
        /// </summary>
        public static TablixHeaderType GetTablixHeader(TablixMemberType member)
        {
            return GetItem<TablixHeaderType>(member.Items);
        }

        /// <summary>
        /// 表头的尺寸（列表头为高度，行表头为宽度），换算为磅（pt）并保留两位小数，
        /// 以便不同单位（in、cm、mm、pt、pc）的尺寸可以相加比较。
        /// </summary>
        public static float GetTablixHeaderSize(TablixHeaderType header)
        {
            // The header must not be null; the size is the first string entry among its Items.
            string size = header.Items == null ? null : header.Items.OfType<string>().FirstOrDefault();
            return ParseSize(size);
        }

        /// <summary>
        /// RDL 尺寸（如 2.5cm、1in）换算为磅；无法识别时为 0
        /// </summary>
        public static float ParseSize(string size)
        {
            if (string.IsNullOrEmpty(size)) return 0f;
            Match match = sizeRegex.Match(size);
            if (!match.Success) return 0f;
            // Invariant culture keeps the decimal separator a dot whatever the server's locale.
            double value = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            // Converts to points: 1in = 72pt, 2.54cm = 72pt, 25.4mm = 72pt and 1pc = 12pt, while
            // pt or no unit falls through unchanged. For example, 2.5cm is 2.5*72/2.54 = 70.866…,
            // which rounds to 70.87.
            switch (match.Groups[2].Value.ToLowerInvariant())
            {
                case "in": value = value * 72; break;
                case "cm": value = value * 72 / 2.54; break;
                case "mm": value = value * 72 / 25.4; break;
                case "pc": value = value * 12; break;
            }
            // Rounding to two decimals lets equal lengths written in different units compare
            // equal, e.g. 1in and 25.4mm both give 72.
            return (float)Math.Round(value, 2);
        }

        #endregion

        #region 单元格内容

        /// <summary>
        /// 主体单元格的内容
        /// </summary>
        public static CellContentsType GetCellContents(TablixCellType cell)
        {
            if (cell == null) return null;
            return GetItem<CellContentsType>(cell.Items);
        }

        /// <summary>
        /// 表头的内容
        /// </summary>
        public static CellContentsType GetCellContents(TablixHeaderType header)
        {
            if (header == null) return null;
            return GetItem<CellContentsType>(header.Items);
        }

        /// <summary>
        /// 单元格中的文本框
        /// </summary>
        public static TextboxType GetTextbox(CellContentsType contents)
        {
            if (contents == null) return null;
            return GetItem<TextboxType>(contents.Items);
        }

        /// <summary>
        /// 单元格的内容表达式：文本框的值。文本框有多个文本串时，全为文本则连接起来，
        /// 否则取第一个表达式（以 = 开头）。
        /// </summary>
        public static string GetContentExpression(CellContentsType contents)
        {
            TextboxType textbox = GetTextbox(contents);
            if (textbox == null) return null;
            // A Value set directly on the textbox wins over its paragraphs.
            if (textbox.Value != null) return textbox.Value;
            if (textbox.Paragraphs == null) return null;

            List<string> values = new List<string>();
            foreach (ParagraphType paragraph in textbox.Paragraphs)
            {
                // Collects every non-null text run value across all paragraphs, in order.
                if (paragraph == null || paragraph.TextRuns == null) continue;
                foreach (TextRunType run in paragraph.TextRuns)
                {
                    if (run != null && run.Value != null && run.Value.Value != null)
                        values.Add(run.Value.Value);
                }
            }
            // When no run has a value, the result is null, the same as a textbox without content.
            if (values.Count == 0) return null;
            // If any run is an expression, the first one is returned and every other run,
            // including literal text around it, is dropped. For example, runs "Total: " and
            // "=Sum(Fields!A.Value)" give just the Sum expression.
            string expression = values.FirstOrDefault(s => s.StartsWith("="));
            if (expression != null) return expression;
            // When every run is literal, they are joined without separators, so "Hello " and
            // "World" give "Hello World".
            return string.Join(string.Empty, values.ToArray());
        }

        /// <summary>
        /// 单元格合并的列数；未合并时为 null
        /// </summary>
        public static object GetColSpan(CellContentsType contents)
        {
            if (contents == null) return null;
            // Found by element name and returned as the untyped deserialized value, so callers
            // convert it themselves.
            return GetItem(contents.Items, contents.ItemsElementName, CellContentsItemsChoiceType.ColSpan);
        }

        /// <summary>
        /// 单元格合并的行数；未合并时为 null
        /// </summary>
        public static object GetRowSpan(CellContentsType contents)
        {
            if (contents == null) return null;
            return GetItem(contents.Items, contents.ItemsElementName, CellContentsItemsChoiceType.RowSpan);
        }

        /// <summary>
        /// 文本框的操作；文本框本身没有时取第一个带操作的文本串的操作
        /// </summary>
        public static ActionInfoType GetActionInfo(TextboxType textbox)
        {
            if (textbox == null) return null;
            // The textbox's own action takes precedence over any action on its text runs.
            if (textbox.ActionInfo != null) return textbox.ActionInfo;
            if (textbox.Paragraphs == null) return null;
            // Otherwise the action comes from the first run, across paragraphs in order, that
            // carries one.
            foreach (ParagraphType paragraph in textbox.Paragraphs)
            {
                if (paragraph == null || paragraph.TextRuns == null) continue;
                foreach (TextRunType run in paragraph.TextRuns)
                {
                    if (run != null && run.ActionInfo != null)
                        return run.ActionInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// 操作集合
        /// </summary>
        public static ActionsType GetActions(ActionInfoType actionInfo)
        {
            if (actionInfo == null) return null;
            return GetItem<ActionsType>(actionInfo.Items);
        }

        /// <summary>
        /// 操作中的钻取；不是钻取时为 null
        /// </summary>
        public static DrillthroughType GetDrillthrough(ActionType action)
        {
            if (action == null) return null;
            // Returns null when the action has no Drillthrough entry.
            return GetItem<DrillthroughType>(action.Items);
        }

        /// <summary>
        /// 钻取参数
        /// </summary>
        public static ParametersType GetParameters(DrillthroughType drillthrough)
        {
            // The drillthrough must not be null. A Parameters element without Parameter children
            // gets an empty array written in place.
            ParametersType parameters = GetItem<ParametersType>(drillthrough.Items);
            if (parameters != null && parameters.Parameter == null)
                parameters.Parameter = new ParameterType[0];
            return parameters;
        }

        /// <summary>
        /// 钻取参数的值表达式
        /// </summary>
        public static string GetParamterExpression(ParameterType parameter)
        {
            // Looked up by element name because Value and Omit are both strings; a parameter
            // written only with Omit gives null.
            return GetItem(parameter.Items, parameter.ItemsElementName, ParameterItemsChoiceType.Value) as string;
        }

        #endregion

        #region 自定义属性

        /// <summary>
        /// Yields one string array per entry. Every custom property whose name matches, ignoring
        /// case, is split on ; with empty entries dropped, and each entry is split on commas with
        /// every part trimmed. For example, "Tablix1,1,2;Tablix2,0,1" gives [Tablix1,1,2] and
        /// [Tablix2,0,1]. Being an iterator, it runs only as it is enumerated.
        /// </summary>
        private static IEnumerable<string[]> GetCustomPropertyValues(Report report, string name)
        {
            // A null report or a missing property list yields nothing instead of failing.
            if (report == null || report.CustomProperties == null || report.CustomProperties.CustomProperty == null)
                yield break;
            foreach (CustomPropertyType property in report.CustomProperties.CustomProperty)
            {
                if (property == null || string.Compare(property.Name, name, StringComparison.OrdinalIgnoreCase) != 0 || string.IsNullOrEmpty(property.Value))
                    continue;
                // 一个属性可写多项，以分号分隔
                foreach (string entry in property.Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Empty parts are kept, so "Tablix1,,2" still has the row count at index 2.
                    yield return entry.Split(',').Select(s => s.Trim()).ToArray();
                }
            }
        }

        /// <summary>
        /// A missing index or non-integer text gives 0. Parsing is culture-invariant and allows a
        /// leading sign and surrounding whitespace.
        /// </summary>
        private static int ParseInt(string[] values, int index)
        {
            int result;
            if (values.Length > index && int.TryParse(values[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return result;
            return 0;
        }

        /// <summary>
        /// 冻结表头参数：报表自定义属性 FrozenParam，值为 "Tablix名称,冻结列数,冻结行数[,宽度[,高度]]"，多项以分号分隔
        /// </summary>
        public static List<FrozenParam> GetFrozenParam(Report report)
        {
            List<FrozenParam> result = new List<FrozenParam>();
            foreach (string[] values in GetCustomPropertyValues(report, FrozenParamProperty))
            {
                // values[0] always exists because Split returns at least one part, though it is
                // empty for a blank entry. A missing or unparsable count becomes 0, and Width and
                // Height stay null unless given. For example, "Tablix1,1,2,100%" gives Col 1, Row
                // 2, Width 100% and Height null.
                result.Add(new FrozenParam
                {
                    Table = values[0],
                    Col = ParseInt(values, 1),
                    Row = ParseInt(values, 2),
                    Width = values.Length > 3 ? values[3] : null,
                    Height = values.Length > 4 ? values[4] : null
                });
            }
            return result;
        }

        /// <summary>
        /// 表头行数：报表自定义属性 HeaderRowNum，值为 "Tablix名称,行数"，多项以分号分隔
        /// </summary>
        public static List<HeaderRowNum> GetHeaderRowNum(Report report)
        {
            List<HeaderRowNum> result = new List<HeaderRowNum>();
            foreach (string[] values in GetCustomPropertyValues(report, HeaderRowNumProperty))
            {
                // Same parsing rules apply: "Tablix1,2" gives Num 2, and a bare "Tablix1" gives
                // Num 0.
                result.Add(new HeaderRowNum { Table = values[0], Num = ParseInt(values, 1) });
            }
            return result;
        }

        #endregion
    }
}
