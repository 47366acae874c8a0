/*
 * Carries out Oracle DDL for user tables on top of XTableBuilder: renaming a table, a column or a
 * constraint, and changing a column's nullability. Each operation formats one ALTER TABLE
 * statement and passes it to the base ExecSql. Column and constraint changes act on the table
 * named by NewDict.DictCode.
 */
using System.Linq;
using System.Text;
using Belbeto.SqlDialect;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// Oracle用户表建表器实现
    /// </summary>
    public class OracleXTableBuilder : XTableBuilder
    {
        public OracleXTableBuilder(BDDict newDict, BDDict oldDict)
            : base(newDict, oldDict)
        { }

        public override Belbeto.SqlDialect.SqlBuilder SqlBuilder
        {
            get
            {
                // A new Oracle builder is created on every read of this property, so callers that
                // use it repeatedly get separate instances.
                return SqlBuilderFactory.CreateSqlBuilder(SqlType.Oracle);
            }
        }

        /// <summary>
        /// 修改表名称，如：overload
        /// </summary>
        /// <param name="oldCode">原表名称</param>
        /// <param name="newCode">新表名称</param>
        public override void ReNameTable(string oldCode, string newCode)
        {
            // Table names are inserted as given, without going through GetSqlCode, unlike the
            // statement built in AlterColumnTypeReq.
            ExecSql(string.Format("ALTER TABLE {0} RENAME TO {1}", oldCode, newCode));
        }

        /// <summary>
        /// 修改列名称如overload1
        /// </summary>
        /// <param name="oldCol">原始列名称</param>
        /// <param name="newCol">新的列名称</param>
        public override void ReNameColumn(string oldCol, string newCol)
        {
            ExecSql(string.Format("ALTER TABLE {0} RENAME COLUMN {1} TO {2}", NewDict.DictCode, oldCol, newCol));
        }

        /// <summary>
        /// 重命名约束，如：SYS_C00136368改为pk_a
        /// </summary>
        /// <param name="newName"></param>
        public override void ReNameConstraint(string oldName, string newName)
        {
            string sql = string.Format("ALTER TABLE {0} RENAME CONSTRAINT {1} TO {2}", NewDict.DictCode, oldName, newName);
            ExecSql(sql);
        }

        /// <summary>
        /// 覆盖修改列类型（仅修改非空约束）
        /// alter table catalog modify (catalogdes nvarchar2(60));
        /// ALTER TABLE A MODIFY (ID INT NOT NULL); 
        /// </summary>
        /// <param name="newCol"></param>
        public override void AlterColumnTypeReq(Column newCol, Column oldCol)
        {
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            string req = string.Empty; //非空设置
            //oracle下，现为空，新为不空
            if (newCol.CanNull != oldCol.CanNull)
            {
                // NULL or NOT NULL is added only when nullability changed; otherwise the MODIFY
                // restates just the column type. For example, a column going from nullable to
                // required gives "MODIFY (code type NOT NULL)".
                req = newCol.CanNull ? "NULL" : "NOT NULL";
            }
            sql.Append(string.Format("ALTER TABLE {0} MODIFY ({1} {2} {3})",
                SqlBuilder.GetSqlCode(NewDict.DictCode), SqlBuilder.GetSqlCode(newCol.Code), GetColumnType(newCol), req));
            ExecSql(sql.ToString());
        }

    }
}
