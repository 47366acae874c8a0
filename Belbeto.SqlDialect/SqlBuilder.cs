/*
 * Builds WHERE-clause fragments and field aliases as plain text for SQL Server, Oracle or MySQL.
 * Each comparison quotes the column through GetSqlCode, which splits dotted names and calls the
 * dialect's QuoteIdentifier. It renders the value through GetValueSql, whose date branch Oracle
 * overrides. Fragments are padded with spaces so callers can join them directly, and
 * SqlBuilderFactory picks the subclass from a SqlType.
 */
using System;
using Belbeto.Framework;

namespace Belbeto.SqlDialect
{
    /// <summary>
    /// 按数据库方言构建 SQL 片段：标识符引用、字段别名和条件比较。
    /// 比较值已由调用方转义单引号；In/NotIn 的值是现成的 'a','b' 列表。
    /// </summary>
    public abstract class SqlBuilder
    {
        /// <summary>字段别名的最大长度</summary>
        public const int FIELD_ALIAS_LENGTH = 30;

        protected abstract string QuoteIdentifier(string name);

        /// <summary>引用标识符，点分隔的每一段分别引用</summary>
        public virtual string GetSqlCode(string code)
        {
            string[] parts = code.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                // Bracket, double-quote and backtick characters are stripped from both ends of
                // each part first, so input already quoted for any dialect is re-quoted rather
                // than doubled. For example, "[T].A" becomes [T].[A] on SQL Server and `T`.`A` on
                // MySQL.
                parts[i] = QuoteIdentifier(parts[i].Trim('[', ']', '"', '`'));
            }
            return string.Join(".", parts);
        }

        /// <summary>字段及其别名</summary>
        public virtual string GetFieldSql(string displayCode, string dataField)
        {
            // Only the alias is quoted and displayCode goes in verbatim, so ("[T].[A]", "A") gives
            // [T].[A] AS [A] on SQL Server.
            return string.Format("{0} AS {1}", displayCode, QuoteIdentifier(dataField));
        }

        /// <summary>按字段类型给比较值加引号或转换为日期</summary>
        protected virtual string GetValueSql(string type, string val)
        {
            // The numeric test runs before the date test. A type matching neither is wrapped in
            // single quotes as text.
            if (SqlTypeHelper.IsSqlTypeFigure(type))
            {
                return val;
            }
            if (SqlTypeHelper.IsSqlTypeDateTime(type))
            {
                return GetDateSql(val);
            }
            return "'" + val + "'";
        }

        protected virtual string GetDateSql(string val)
        {
            return "'" + val + "'";
        }

        private string Compare(string code, string op, string type, string val)
        {
            // Example on SQL Server, for a type the helper treats as text: ("Name", "=", type,
            // "Bob") yields " [Name] = 'Bob' ".
            return string.Format(" {0} {1} {2} ", GetSqlCode(code), op, GetValueSql(type, val));
        }

        public string GetEqualSql(string code, string type, string val) { return Compare(code, "=", type, val); }

        public string GetNotEqualSql(string code, string type, string val) { return Compare(code, "<>", type, val); }

        public string GetGreaterThanSql(string code, string type, string val) { return Compare(code, ">", type, val); }

        public string GetGreaterThanOrEqualSql(string code, string type, string val) { return Compare(code, ">=", type, val); }

        public string GetLessThanSql(string code, string type, string val) { return Compare(code, "<", type, val); }

        public string GetLessThanOrEqualSql(string code, string type, string val) { return Compare(code, "<=", type, val); }

        public string GetBetweenSql(string code, string type, string beginVal, string endVal)
        {
            return string.Format(" {0} BETWEEN {1} AND {2} ", GetSqlCode(code), GetValueSql(type, beginVal), GetValueSql(type, endVal));
        }

        public string GetLikeSql(string code, string val)
        {
            // The value is always wrapped as '%val%' whatever the column type, so this is a
            // contains match. Any % or _ inside val acts as a wildcard.
            return string.Format(" {0} LIKE '%{1}%' ", GetSqlCode(code), val);
        }

        public string GetNotLikeSql(string code, string val)
        {
            return string.Format(" {0} NOT LIKE '%{1}%' ", GetSqlCode(code), val);
        }

        public string GetInSql(string code, string valList)
        {
            // valList is inserted as given between the parentheses. An empty list produces IN (),
            // which is not valid SQL.
            return string.Format(" {0} IN ({1}) ", GetSqlCode(code), valList);
        }

        public string GetNotInSql(string code, string valList)
        {
            return string.Format(" {0} NOT IN ({1}) ", GetSqlCode(code), valList);
        }

        public string GetIsNullSql(string code)
        {
            return string.Format(" {0} IS NULL ", GetSqlCode(code));
        }

        public string GetIsNotNullSql(string code)
        {
            return string.Format(" {0} IS NOT NULL ", GetSqlCode(code));
        }
    }

    public class SqlServerBuilder : SqlBuilder
    {
        protected override string QuoteIdentifier(string name) { return "[" + name + "]"; }
    }

    public class OracleBuilder : SqlBuilder
    {
        protected override string QuoteIdentifier(string name) { return "\"" + name + "\""; }

        protected override string GetDateSql(string val)
        {
            // The value must already be laid out as year-month-day hours:minutes:seconds with a
            // 24-hour clock, to match the format mask.
            return string.Format("TO_DATE('{0}','yyyy-mm-dd hh24:mi:ss')", val);
        }
    }

    public class MySqlBuilder : SqlBuilder
    {
        protected override string QuoteIdentifier(string name) { return "`" + name + "`"; }

        /// <summary>[T].[A] 形式的显示编码换成反引号</summary>
        public override string GetFieldSql(string displayCode, string dataField)
        {
            // Only the display code is converted; the alias is already quoted with backticks by
            // QuoteIdentifier.
            return base.GetFieldSql(displayCode.Replace('[', '`').Replace(']', '`'), dataField);
        }
    }

    public static class SqlBuilderFactory
    {
        public static SqlBuilder CreateSqlBuilder(SqlType type)
        {
            // Alias members of SqlType share their base value, so SqlType.OracleODP, for example,
            // reaches the Oracle case. SqlServer and every value not listed get the SQL Server
            // builder.
            switch (type)
            {
                case SqlType.Oracle:
                    return new OracleBuilder();
                case SqlType.MySql:
                    return new MySqlBuilder();
                default:
                    return new SqlServerBuilder();
            }
        }
    }
}
