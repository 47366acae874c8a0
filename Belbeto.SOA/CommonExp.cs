/*
 * Evaluates a formula string by rewriting report-style references into literals and passing the
 * result to DataTable.Compute. Resolve works in a fixed order. First it replaces Parameters! names
 * with the context's business id, the current user or the current time. Next it replaces Avg, Sum,
 * Max and Min of columns computed over context.Table. Last it replaces Fields! values taken from
 * the table's first row. Every replacement goes through ReplaceVal, which writes numeric types
 * bare and quotes everything else. The aggregates must be handled before the plain field pattern,
 * because filedPattern also matches the Fields!X.Value inside Sum(Fields!X.Value).
 */
using System;
using Belbeto.SOA;
using System.Text.RegularExpressions;
using System.Data;
using Belbeto.SqlDialect;

namespace Belbeto.SOA
{
    /// <summary>
    /// 自定义通用表达式
    /// </summary>
    public class CommonExp
    {
        /// <summary>
        /// Each pattern captures the column or parameter name in group p. The unescaped dot matches
        /// any character; for example, Sum(Fields!FEE.Value) captures FEE.
        /// </summary>
        public const string avgPattern = @"Avg\(Fields!(?<p>\w+).Value\)";
        public const string sumPattern = @"Sum\(Fields!(?<p>\w+).Value\)";
        public const string maxPattern = @"Max\(Fields!(?<p>\w+).Value\)";
        public const string minPattern = @"Min\(Fields!(?<p>\w+).Value\)";
        public const string filedPattern = @"Fields!(?<p>\w+).Value";
        public const string paramPattern = @"Parameters!(?<p>\w+).Value";

        /// <summary>
        /// 通用表达式  如：￥Sum(FUNDPLANFEE)-Sum(PROJAPPLYFEE)￥
        /// 申报合计-上年结转项目结余
        /// </summary>
        public string Expression
        {
            get;
            set;
        }
        /// <summary>
        /// 解析通用表达式
        /// </summary>
        /// <param name="context">表达式解析上下文</param>
        /// <returns></returns>
        public object Resolve(CommonExpContext context)
        {
            string exp = Expression;

            #region 替换公共参数

            // A name not among the listed InherentParam members leaves val and its type null, so
            // the reference becomes an empty quoted string ''.
            MatchCollection paramMat = Regex.Matches(exp, paramPattern);
            foreach (Match match in paramMat)
            {
                string p = match.Groups["p"].Value;
                object val = null;
                if (p == InherentParam.BizId.ToString())
                    val = context.BizId;
                else if (p == InherentParam.Date.ToString())
                    val = DateTime.Now.ToString(AppConfig.Instance.DateStringFormat);
                else if (p == InherentParam.DateTime.ToString())
                    val = DateTime.Now.ToString(AppConfig.Instance.DateTimeStringFormat);
                else if (p == InherentParam.UserId.ToString())
                    val = context.User.UserId;
                else if (p == InherentParam.UserName.ToString())
                    val = context.User.UserName;
                else if(p == InherentParam.LoginId.ToString())
                    val = context.User.LoginId;
                else if(p == InherentParam.OrganizationId.ToString())
                    val = context.User.OrganizationId;
                else if (p == InherentParam.OrganizationCode.ToString())
                    val = context.User.OrganizationCode;
                else if (p == InherentParam.OrganizationName.ToString())
                    val = context.User.OrganizationName;
                Type t = null;
                if(val != null)
                    t = val.GetType();
                // string.Replace swaps every occurrence of the matched text, so a reference used
                // twice is replaced on its first match and the later match finds nothing left.
                ReplaceVal(ref exp, match.Value, val, t);
            }
            #endregion

            DataTable table = context.Table;

            #region 替换Avg()函数

            MatchCollection mat = Regex.Matches(exp, avgPattern);
            foreach (Match match in mat)
            {
                object val = null;
                // Averages and sums are written as numbers because t is int. With no table, or a
                // DBNull result such as a Sum over zero rows, the reference becomes 0.
                Type t = typeof(int);
                if (table != null)
                {
                    // The captured name is passed to Compute as the aggregate column, so it must
                    // name a column of the table.
                    val = table.Compute("Avg(" + match.Groups["p"].Value + ")", null);
                }
                ReplaceVal(ref exp, match.Value, val, t);
            }
            #endregion

            #region 替换Sum()函数

            MatchCollection mat2 = Regex.Matches(exp, sumPattern);
            foreach (Match match in mat2)
            {
                object val = null;
                Type t = typeof(int);
                if (table != null)
                {
                    val = table.Compute("Sum(" + match.Groups["p"].Value + ")", null);
                }
                ReplaceVal(ref exp, match.Value, val, t);
            }
            #endregion

            #region 替换Max()函数

            MatchCollection mat3 = Regex.Matches(exp, maxPattern);
            foreach (Match match in mat3)
            {
                object val = null;
                // The column type is read before the table check, so Max and Min need a table that
                // holds the captured column. A string or date column's result is quoted.
                Type t = table.Columns[match.Groups["p"].Value].DataType;
                if (table != null)
                {
                    val = table.Compute("Max(" + match.Groups["p"].Value + ")", null);
                }
                ReplaceVal(ref exp, match.Value, val, t);
            }
            #endregion

            #region 替换Min()函数

            MatchCollection mat4 = Regex.Matches(exp, minPattern);
            foreach (Match match in mat4)
            {
                object val = null;
                Type t = table.Columns[match.Groups["p"].Value].DataType;
                if (table != null)
                {
                    val = table.Compute("Min(" + match.Groups["p"].Value + ")", null);
                }
                ReplaceVal(ref exp, match.Value, val, t);
            }
            #endregion

            #region 替换表单数据

            MatchCollection mat1 = Regex.Matches(exp, filedPattern);
            foreach (Match match in mat1)
            {
                object val = null;
                // This lookup also needs a non-null table. A name that is not a column becomes an
                // empty quoted string.
                DataColumn column = table.Columns[match.Groups["p"].Value];
                    if (column != null)
                    {
                        // The rename is applied to the context's table itself, so later users of
                        // that table see the underscore names.
                        if (column.ColumnName.Contains("-"))
                        {
                            column.ColumnName = column.ColumnName.Replace("-", "_");
                        }
                        System.Type t = column.DataType;

                        // Only the first row supplies field values. An empty table leaves val
                        // null, which becomes 0 for numeric columns and '' otherwise.
                        if (table != null && table.Rows.Count > 0)
                        {
                            val = table.Rows[0][column];
                            if (column.ColumnName.Contains("ExtendedAttribute"))
                            {
                                // Single quotes become double quotes so the value cannot close the
                                // single quotes ReplaceVal wraps it in.
                                val = Convert.ToString(val).Replace("'", "\"");
                            }
                        }
                        ReplaceVal(ref exp, match.Value, val, t);
                    }
                    else
                    {
                        ReplaceVal(ref exp, match.Value, val, typeof(string));
                    }
            }
            #endregion

            // The fully substituted text is evaluated by an empty DataTable, so it may contain
            // only literals and expression operators; for example, 120-30 gives 90.
            DataTable dt = new DataTable();
            return dt.Compute(exp, null);
        }

        private void ReplaceVal(ref string exp, string match, object val, Type t)
        {
            // Numeric values are written with Convert.ToString, which uses the current culture.
            // Null or DBNull become 0. Any other type, including a null type, is wrapped in single
            // quotes, so bool and DateTime values become string literals.
            if (t == typeof(Int16) || t == typeof(Int32) || t == typeof(Int64) ||
                    t == typeof(Single) || t == typeof(double) || t == typeof(decimal))
            {
                if (val == null || val == DBNull.Value)
                    exp = exp.Replace(match, "0");
                else
                    exp = exp.Replace(match, Convert.ToString(val));
            }
            else
            {
                exp = exp.Replace(match, "'" + Convert.ToString(val) + "'");
            }
        }
    }
}
