/*
 * Carries out dictionary-driven schema changes on a MySQL or MariaDB table by sending RENAME and
 * ALTER TABLE statements through the base class's ExecSql. Each constraint operation first calls
 * GetConstraint, which asks information_schema.TABLE_CONSTRAINTS in the current database for the
 * constraint's type and table. It then picks the MySQL form of the statement for that type. The
 * catalog reads go through Query against AppConfig.PortalDataBase. GetColumnType, which
 * AlterColumnTypeReq reaches through GetColumnStr, maps type names in two passes: fixed
 * replacements return at once, and renamed Oracle names fall through to the length-aware second
 * switch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Belbeto.SqlDialect;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// MySQL/MariaDB用户表建表器实现。
    /// 主键在 MySQL 中总是名为 PRIMARY，因此主键的重命名不做任何事，删除主键用 DROP PRIMARY KEY；
    /// 唯一约束是索引（DROP INDEX、RENAME INDEX）；外键不能改名，改名时按原定义删除后以新名称重建。
    /// 字典中的 SQL Server/Oracle 类型名换成 MySQL 的类型。
    /// </summary>
    public class MySqlXTableBuilder : XTableBuilder
    {
        /// <summary>
        /// Both dictionaries go to the base class; OldDict may be null, which DropConstraint checks
        /// before reading its primary key name.
        /// </summary>
        public MySqlXTableBuilder(BDDict newDict, BDDict oldDict)
            : base(newDict, oldDict)
        { }

        /// <summary>
        /// 取得SQL构造器（反引号引用）
        /// </summary>
        public override SqlBuilder SqlBuilder
        {
            // The factory is called on every access rather than cached, so each statement is built
            // with a builder for the MySql dialect.
            get { return SqlBuilderFactory.CreateSqlBuilder(SqlType.MySql); }
        }

        public override void ReNameTable(string oldCode, string newCode)
        {
            // Both names are quoted by GetSqlCode, so a table code that is a reserved word still
            // works.
            ExecSql(string.Format("RENAME TABLE {0} TO {1}", SqlBuilder.GetSqlCode(oldCode), SqlBuilder.GetSqlCode(newCode)));
        }

        public override void ReNameColumn(string oldCol, string newCol)
        {
            // The table is addressed by the new dictionary's code, so the table must already carry
            // its new name when columns are renamed.
            ExecSql(string.Format("ALTER TABLE {0} RENAME COLUMN {1} TO {2}", SqlBuilder.GetSqlCode(NewDict.DictCode),
                SqlBuilder.GetSqlCode(oldCol), SqlBuilder.GetSqlCode(newCol)));
        }

        /// <summary>
        /// 重命名约束：唯一约束改索引名；外键按原定义以新名称重建；主键（MySQL 中名为 PRIMARY）不需改名。
        /// </summary>
        public override void ReNameConstraint(string oldName, string newName)
        {
            // No table code is given, so the lookup spans the whole current database; if several
            // tables share the constraint name, only the first row is used.
            DataTable constraint = GetConstraint(oldName, null);
            // An unknown name does nothing. A primary key is listed in the catalog as PRIMARY, so
            // its dictionary name is normally not found here, and renaming it is a no-op.
            if (constraint.Rows.Count == 0)
                return;
            // Type and table both come from the catalog row, so the statement targets the table
            // that really owns the constraint, not necessarily NewDict's table.
            string type = Convert.ToString(constraint.Rows[0]["CONSTRAINT_TYPE"]);
            string tableName = Convert.ToString(constraint.Rows[0]["TABLE_NAME"]);
            if (type == "UNIQUE")
            {
                ExecSql(string.Format("ALTER TABLE {0} RENAME INDEX {1} TO {2}", SqlBuilder.GetSqlCode(tableName),
                    SqlBuilder.GetSqlCode(oldName), SqlBuilder.GetSqlCode(newName)));
            }
            else if (type == "FOREIGN KEY")
            {
                // Rows are ordered by ORDINAL_POSITION, so the i-th referencing column lines up
                // with the i-th referenced column in the two lists built below.
                DataTable columns = Query(@"SELECT COLUMN_NAME, REFERENCED_TABLE_NAME, REFERENCED_COLUMN_NAME FROM information_schema.KEY_COLUMN_USAGE
                        WHERE CONSTRAINT_SCHEMA=DATABASE() AND TABLE_NAME=@tableName AND CONSTRAINT_NAME=@constraintName ORDER BY ORDINAL_POSITION",
                    tableName, oldName);
                // With no key-column rows the old key is left untouched, rather than being dropped
                // with nothing to rebuild.
                if (columns.Rows.Count == 0)
                    return;
                // Example: a key on (a, b) referencing (x, y) gives "`a`,`b`" here and "`x`,`y`"
                // on the next line.
                string fkCols = string.Join(",", columns.Rows.Cast<DataRow>().Select(r => SqlBuilder.GetSqlCode(Convert.ToString(r["COLUMN_NAME"]))).ToArray());
                string pkCols = string.Join(",", columns.Rows.Cast<DataRow>().Select(r => SqlBuilder.GetSqlCode(Convert.ToString(r["REFERENCED_COLUMN_NAME"]))).ToArray());
                // All rows of one foreign key reference the same table, so the first row's
                // referenced table is used.
                string pkTable = Convert.ToString(columns.Rows[0]["REFERENCED_TABLE_NAME"]);
                // The drop and the re-add run in a single ALTER TABLE statement. Only the columns
                // and the referenced table are carried over; no ON DELETE or ON UPDATE clause is
                // written.
                ExecSql(string.Format("ALTER TABLE {0} DROP FOREIGN KEY {1}, ADD CONSTRAINT {2} FOREIGN KEY({3}) REFERENCES {4}({5})",
                    SqlBuilder.GetSqlCode(tableName), SqlBuilder.GetSqlCode(oldName), SqlBuilder.GetSqlCode(newName), fkCols,
                    SqlBuilder.GetSqlCode(pkTable), pkCols));
            }
            else if (type == "CHECK")
            {
                // Check constraints stop the run with an exception. A PRIMARY KEY type matches no
                // branch and is silently skipped.
                throw new NotSupportedException(string.Format("MySQL 不能重命名检查约束“{0}”", oldName));
            }
        }

        /// <summary>
        /// 删除约束：按约束类型用 DROP FOREIGN KEY、DROP INDEX 或 DROP CONSTRAINT；
        /// 本表主键名（目录中没有此名称）用 DROP PRIMARY KEY。
        /// </summary>
        public override void DropConstraint(string name, string tableCode)
        {
            // Here the lookup is limited to the given table, and the table name is compared
            // case-insensitively.
            DataTable constraint = GetConstraint(name, tableCode);
            string table = SqlBuilder.GetSqlCode(tableCode);
            if (constraint.Rows.Count == 0)
            {
                // The PK name is compared without case against both the new and the old
                // dictionary, because the catalog calls every primary key PRIMARY. Example: a PK
                // named PK_ORDERS is not found above, matches here, and becomes DROP PRIMARY KEY.
                if (string.Compare(name, NewDict.GetPKName(), true) == 0 || (OldDict != null && string.Compare(name, OldDict.GetPKName(), true) == 0))
                    ExecSql(string.Format("ALTER TABLE {0} DROP PRIMARY KEY", table));
                else
                    ExecSql(string.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", table, SqlBuilder.GetSqlCode(name)));
                return;
            }
            // Only the first catalog row decides the statement.
            switch (Convert.ToString(constraint.Rows[0]["CONSTRAINT_TYPE"]))
            {
                case "FOREIGN KEY":
                    ExecSql(string.Format("ALTER TABLE {0} DROP FOREIGN KEY {1}", table, SqlBuilder.GetSqlCode(name)));
                    break;
                case "UNIQUE":
                    // MySQL keeps a unique constraint as an index, so it is removed with DROP
                    // INDEX.
                    ExecSql(string.Format("ALTER TABLE {0} DROP INDEX {1}", table, SqlBuilder.GetSqlCode(name)));
                    break;
                case "PRIMARY KEY":
                    ExecSql(string.Format("ALTER TABLE {0} DROP PRIMARY KEY", table));
                    break;
                default:
                    // The default branch covers CHECK and any other type through the generic DROP
                    // CONSTRAINT.
                    ExecSql(string.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", table, SqlBuilder.GetSqlCode(name)));
                    break;
            }
        }

        /// <summary>
        /// 修改列类型、长度与是否为空：ALTER TABLE t MODIFY COLUMN c type [NOT] NULL
        /// </summary>
        public override void AlterColumnTypeReq(Column newCol, Column oldCol)
        {
            // MODIFY COLUMN replaces the column's whole definition with the string GetColumnStr
            // builds from newCol; oldCol is not read.
            ExecSql(string.Format("ALTER TABLE {0} MODIFY COLUMN {1}", SqlBuilder.GetSqlCode(NewDict.DictCode), GetColumnStr(newCol)));
        }

        /// <summary>
        /// 字典的列类型换成 MySQL 类型：如 nvarchar(50) 不变，uniqueidentifier 为 char(36)，ntext、xml、clob 为 longtext，
        /// image、blob 为 longblob，money 为 decimal(19,4)，bit 为 tinyint(1)，float 为 double，Oracle 的 nvarchar2、
        /// varchar2、number 为 nvarchar、varchar、decimal；字符类型长度为 0（max）时为 longtext。
        /// 小数的长度为精度、小数位为标度（不区分类型名大小写）。
        /// </summary>
        public override string GetColumnType(Column col)
        {
            // A null type falls back to nvarchar. Trimming and lowercasing let " NVarChar " and
            // "nvarchar" match the same case.
            string type = (col.Type ?? SqlDbType.NVarChar.ToString()).Trim().ToLowerInvariant();
            switch (type)
            {
                case "uniqueidentifier":
                    return "char(36)";
                case "ntext":
                case "text":
                case "xml":
                case "clob":
                case "nclob":
                case "longtext":
                    return "longtext";
                case "image":
                case "blob":
                case "longblob":
                    return "longblob";
                case "money":
                    return "decimal(19,4)";
                case "smallmoney":
                    return "decimal(10,4)";
                case "bit":
                    return "tinyint(1)";
                case "float":
                    return "double";
                case "real":
                    return "float";
                case "smalldatetime":
                    return "datetime";
                case "datetime2":
                case "datetimeoffset":
                    return "datetime(6)";
                // The Oracle names are only renamed here; breaking out of the switch sends them
                // through the length handling below.
                case "nvarchar2":
                    type = "nvarchar";
                    break;
                case "varchar2":
                    type = "varchar";
                    break;
                case "number":
                case "numeric":
                    type = "decimal";
                    break;
            }

            switch (type)
            {
                case "nvarchar":
                case "varchar":
                    // Example: nvarchar with length 50 gives nvarchar(50); a length of 0 or less
                    // gives longtext.
                    return col.Length > 0 ? type + "(" + col.Length + ")" : "longtext";
                case "varbinary":
                    // A varbinary with no positive length becomes longblob.
                    return col.Length > 0 ? type + "(" + col.Length + ")" : "longblob";
                case "nchar":
                case "char":
                case "binary":
                    // Fixed-width types never get a zero length: length 0 for char gives char(1).
                    return type + "(" + (col.Length > 0 ? col.Length : 1) + ")";
                case "decimal":
                    // Example: number with length 10 and decimal length 4 gives decimal(10,4).
                    // Length 0 with decimal length 2 gives decimal(18,2). The scale is capped at
                    // the precision, so length 5 with decimal length 8 gives decimal(5,5).
                    int precision = col.Length > 0 ? col.Length : 18;
                    return "decimal(" + precision + "," + Math.Min(col.DecimalLength, precision) + ")";
                default:
                    // Names not listed, such as int or datetime, pass through unchanged in lower
                    // case.
                    return type;
            }
        }

        /// <summary>
        /// 目录中的约束（类型、所在表）：tableCode 为空时按名称在整个库中查找
        /// </summary>
        private DataTable GetConstraint(string name, string tableCode)
        {
            // The table filter is appended only when a table code is given, and Query binds
            // @tableName only when the text mentions it.
            string sql = @"SELECT CONSTRAINT_TYPE, TABLE_NAME FROM information_schema.TABLE_CONSTRAINTS
                        WHERE CONSTRAINT_SCHEMA=DATABASE() AND CONSTRAINT_NAME=@constraintName"
                        + (tableCode == null ? string.Empty : " AND UPPER(TABLE_NAME)=UPPER(@tableName)");
            // The table code goes into Query's tableName slot; for a whole-database lookup it is
            // null and is not bound.
            return Query(sql, tableCode, name);
        }

        private DataTable Query(string sql, string tableName, string constraintName)
        {
            DbCommand cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // The parameter is added only when the SQL refers to it, so a lookup without a table
            // sends no unused parameter.
            if (sql.Contains("@tableName"))
                AppConfig.PortalDataBase.AddInParameter(cmd, "tableName", DbType.String, tableName);
            AppConfig.PortalDataBase.AddInParameter(cmd, "constraintName", DbType.String, constraintName);
            // Only the first result table is returned; an empty table means the constraint was not
            // found.
            return DataBaseExtend.ExecuteScopeDataSet(AppConfig.PortalDataBase, cmd).Tables[0];
        }
    }
}
