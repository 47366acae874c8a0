/*
 * Turns a data dictionary definition (BDDict) into DDL run against the portal database. When there
 * is no old dictionary, Save creates the table with its primary key, unique constraints and
 * foreign keys. Otherwise it compares the new definition with the old one and issues drops,
 * renames, column changes and re-adds. The dictionary is saved through SaveToDict only after that
 * DDL has run. Subclasses supply the identifier quoting (SqlBuilder) and the rename statements,
 * and XTableBuilderFactory picks the subclass from the database type. Every statement goes through
 * ExecSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.Configuration;
using Belbeto.SOA;
using System.Data.OracleClient;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 操作X表的基类
    /// </summary>
    public abstract class XTableBuilder
    {
        private BDDict _newDict;
        private BDDict _oldDict;

        /// <summary>
        /// 取得SQL构造器
        /// </summary>
        public abstract SqlBuilder SqlBuilder { get; }

        /// <summary>
        /// 重命名表名
        /// </summary>
        /// <param name="oldCode"></param>
        /// <param name="newCode"></param>
        public abstract void ReNameTable(string oldCode, string newCode);
        /// <summary>
        /// 重命名列名
        /// </summary>
        /// <param name="oldCol"></param>
        /// <param name="newCol"></param>
        public abstract void ReNameColumn(string oldCol, string newCol);
        /// <summary>
        /// 重命名约束名
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        public abstract void ReNameConstraint(string oldName, string newName);

        /// <summary>
        /// Pass null as oldDict to create a table; Save uses that null to choose between creating
        /// and updating.
        /// </summary>
        public XTableBuilder(BDDict newDict, BDDict oldDict)
        {
            this.NewDict = newDict;
            this.OldDict = oldDict;
        }

        /// <summary>
        /// 新编辑的字典
        /// </summary>
        public virtual BDDict NewDict
        {
            get { return _newDict; }
            set { _newDict = value; }
        }

        /// <summary>
        /// 原来的字典
        /// </summary>
        public virtual BDDict OldDict
        {
            get { return _oldDict; }
            set { _oldDict = value; }
        }

        /// <summary>
        /// 创建X表
        /// </summary>
        public virtual void CreateXTable()
        {
            //创建数据表
            CreatNewTable();

            //创建主键
            var pkColIds = NewDict.GetPKColumnIds();
            // A dictionary with no key columns gets no primary key constraint.
            if (pkColIds.Count > 0)
            {
                AddPK(pkColIds);
            }

            //创建唯一约束
            foreach (var unique in NewDict.Uniques)
            {
                AddUnique(unique);
            }

            //创建外键关系
            foreach (var fk in NewDict.FKRelations)
            {
                // Foreign keys are added last, after the table and its primary key exist.
                // AddFKRelation skips a relation whose other table cannot be found.
                AddFKRelation(fk);
            }
        }

        /// <summary>
        /// 修改X表
        /// </summary>
        public virtual void UpdateXTable()
        {
            //获取现有PK列
            var newPKColIds = NewDict.GetPKColumnIds();
            //获取原有PK列
            var oldPKColIds = OldDict.GetPKColumnIds();

            //修改表名
            if (string.Compare(NewDict.DictCode, OldDict.DictCode, true) != 0)
            {
                // The primary key constraint is renamed along with the table, so from here on it
                // carries NewDict.GetPKName(). That is the name used when the key is dropped
                // further down.
                ReNameTable(OldDict.DictCode, NewDict.DictCode);

                if (oldPKColIds.Count > 0)
                {
                    ReNameConstraint(OldDict.GetPKName(), NewDict.GetPKName());
                }
            }

            // Constraints are dropped before any column is changed, so no old constraint still
            // refers to a column that is altered or dropped below. An old foreign key that has
            // vanished, or whose tables or columns changed, is dropped here. One that only changed
            // its name is renamed in place.
            foreach (var oldFK in OldDict.FKRelations)
            {
                //修改外键关系
                if (NewDict.FKRelations.Contains(oldFK))
                {
                    // Contains relies on the relation's own equality; the matching new entry is
                    // then found by Id.
                    var fk = NewDict.FKRelations.FirstOrDefault(s => s.Id == oldFK.Id);
                    if (oldFK.PKTableId != fk.PKTableId
                                       || oldFK.FKTableId != fk.FKTableId
                                       || !StringHelper.CompareList<Guid>(oldFK.PKColumnIds, fk.PKColumnIds, true)
                                       || !StringHelper.CompareList<Guid>(oldFK.FKColumnIds, fk.FKColumnIds, true))
                    {
                        DropFKRelation(oldFK);
                    }
                    else
                    {
                        //修改外键名
                        if (oldFK.Name != fk.Name)
                        {
                            ReNameConstraint(oldFK.Name, fk.Name);
                        }
                    }
                }
                else
                {
                    DropFKRelation(oldFK);
                }
            }

            //修改唯一约束
            foreach (var oldUnique in OldDict.Uniques)
            {
                // Unique constraints follow the same scheme. A changed column list drops the
                // constraint, a new name alone renames it, and a constraint that was removed is
                // dropped.
                if (NewDict.Uniques.Contains(oldUnique))
                {
                    var unique = NewDict.Uniques.FirstOrDefault(s => s.Id == oldUnique.Id);
                    if (!StringHelper.CompareList<Guid>(oldUnique.ColumnIds, unique.ColumnIds))
                    {
                        DropConstraint(oldUnique.Name);
                    }
                    else
                    {
                        //修改唯一键名
                        if (oldUnique.Name != unique.Name)
                        {
                            ReNameConstraint(oldUnique.Name, unique.Name);
                        }
                    }
                }
                else
                {
                    DropConstraint(oldUnique.Name);
                }
            }

            //如果主键列ID不一致,删除原有主键
            if (oldPKColIds.Count > 0)
            {
                // The old key is dropped only when its column ids differ from the new ones. An
                // unchanged key stays in place through the column changes.
                if (!StringHelper.CompareList<Guid>(newPKColIds, oldPKColIds))
                {
                    DropConstraint(NewDict.GetPKName());
                }
            }

            //修改列
            List<Column> newCols = NewDict.Columns;
            foreach (Column column in newCols)
            {
                // A column found in the old dictionary is altered against its old version, which
                // is matched by Id. Any other column is added.
                if (OldDict.Columns.Contains(column))
                {
                    var oldCol = OldDict.Columns.FirstOrDefault(s => s.Id == column.Id);
                    AlterColumn(column, oldCol);
                }
                else
                {
                    AddColumn(column);
                }
            }

            foreach (Column item in OldDict.Columns)
            {
                // Columns missing from the new dictionary are dropped. DeleteColumn throws if any
                // row still holds a value in such a column.
                if (!NewDict.Columns.Contains(item))
                {
                    DeleteColumn(item);
                }
            }

            //创建主键，先删掉原有主键，根据现在主键创建
            if (newPKColIds.Count > 0)
            {
                // The key is added only when its columns differ, mirroring the drop above, so an
                // unchanged key is neither dropped nor re-created.
                if (!StringHelper.CompareList<Guid>(newPKColIds, oldPKColIds))
                {
                    AddPK(newPKColIds);
                }
            }

            //创建唯一约束
            foreach (var newUnique in NewDict.Uniques)
            {
                if (OldDict.Uniques.Contains(newUnique))
                {
                    var unique = OldDict.Uniques.FirstOrDefault(s => s.Id == newUnique.Id);
                    // Unique constraints dropped above because their column list changed are
                    // created again here, along with new ones. Renamed constraints were already
                    // handled above.
                    if (!StringHelper.CompareList<Guid>(unique.ColumnIds, newUnique.ColumnIds))
                    {
                        AddUnique(newUnique);
                    }
                }
                else
                {
                    AddUnique(newUnique);
                }
            }

            //创建外键关系
            foreach (var newFK in NewDict.FKRelations)
            {
                if (OldDict.FKRelations.Contains(newFK))
                {
                    var fk = OldDict.FKRelations.FirstOrDefault(s => s.Id == newFK.Id);
                    // A foreign key is re-created when its key or referencing column lists differ
                    // from the old ones, or when it is new.
                    if (!StringHelper.CompareList<Guid>(fk.PKColumnIds, newFK.PKColumnIds, true)
                        || !StringHelper.CompareList<Guid>(fk.FKColumnIds, newFK.FKColumnIds, true))
                    {
                        AddFKRelation(newFK);
                    }
                }
                else
                {
                    AddFKRelation(newFK);
                }
            }
        }

        /// <summary>
        /// 修改列:列名，数据类型，是否能为空
        /// </summary>
        /// <param name="newCol"></param>
        /// <param name="oldCol"></param>
        public virtual void AlterColumn(Column newCol, Column oldCol)
        {
            //改数据列名
            if (string.Compare(newCol.Code, oldCol.Code, false) != 0)
            {
                ReNameColumn(oldCol.Code, newCol.Code);
            }

            //修改列类型，长度，精度,是否能为空
            if (string.Compare(newCol.Type, oldCol.Type, true) != 0
                || newCol.Length != oldCol.Length
                || newCol.DecimalLength != oldCol.DecimalLength
                || newCol.CanNull != oldCol.CanNull)
            {
                // The rename runs first, so AlterColumnTypeReq can address the column by its new
                // code. The type is compared ignoring case, while sizes and nullability must match
                // exactly.
                AlterColumnTypeReq(newCol, oldCol);
            }
        }

        /// <summary>
        /// 创建新表
        /// </summary>
        public virtual void CreatNewTable()
        {
            StringBuilder builder_sql = new StringBuilder();
            builder_sql.Append(string.Format("CREATE TABLE {0}(", SqlBuilder.GetSqlCode(NewDict.DictCode)));

            string sqlStr = string.Empty;
            foreach (Column col in NewDict.Columns)
            {
                sqlStr += GetColumnStr(col);
                sqlStr += ",";
            }
            // Each column string ends in a comma, and the last one is trimmed off. Ignoring
            // quoting, two columns give "CREATE TABLE T( Id nvarchar(50) NOT NULL, Note text NULL
            // )".
            sqlStr = sqlStr.TrimEnd(',');
            sqlStr += " )";
            builder_sql.Append(sqlStr);

            ExecSql(builder_sql.ToString());
        }

        /// <summary>
        /// 删除约束
        /// </summary>
        /// <param name="name">约束名</param>
        public virtual void DropConstraint(string name)
        {
            // Drops from the table named by NewDict.DictCode, which after a rename in UpdateXTable
            // is the table's current name.
            DropConstraint(name, NewDict.DictCode);
        }

        /// <summary>
        /// 删除约束
        /// </summary>
        /// <param name="name">约束名</param>
        /// <param name="tableCode">表编码</param>
        public virtual void DropConstraint(string name, string tableCode)
        {
            string sqlStr = string.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", SqlBuilder.GetSqlCode(tableCode), SqlBuilder.GetSqlCode(name));
            ExecSql(sqlStr);
        }

        /// <summary>
        /// 删除外键关系
        /// </summary>
        /// <param name="fk"></param>
        public virtual void DropFKRelation(FKRelation fk)
        {
            // A foreign key lives on its referencing table. When that table is another dictionary,
            // the dictionary is looked up by id, and nothing is dropped if it is not found.
            if (fk.FKTableId == NewDict.Id)
                DropConstraint(fk.Name);
            else
            {
                var fkDict = BDDictFactory.GetBDDictById(fk.FKTableId);
                if (fkDict != null)
                    DropConstraint(fk.Name, fkDict.DictCode);
            }
        }

        /// <summary>
        /// 添加数据列
        /// </summary>
        /// <param name="col"></param>
        public void AddColumn(Column col)
        {
            string sqlStr = string.Format("ALTER TABLE {0} ADD {1}", SqlBuilder.GetSqlCode(NewDict.DictCode), GetColumnStr(col));
            ExecSql(sqlStr);
        }

        /// <summary>
        /// 删除数据列
        /// </summary>
        /// <param name="col"></param>
        public void DeleteColumn(Column col)
        {
            //判断如果含有数据，不能删除
            string query_sql = string.Format("SELECT COUNT(*) FROM {0}  WHERE {1} IS NOT NULL", SqlBuilder.GetSqlCode(NewDict.DictCode), SqlBuilder.GetSqlCode(col.Code));
            // The column is dropped only when every row holds NULL in it. An empty table gives a
            // count of 0, so the drop goes ahead.
            int count = Convert.ToInt32(DataBaseExtend.ExecuteScopeScalar(AppConfig.PortalDataBase, CommandType.Text, query_sql));
            if (count == 0)
            {
                string sqlStr = string.Format("ALTER TABLE {0} DROP COLUMN {1}", SqlBuilder.GetSqlCode(NewDict.DictCode), SqlBuilder.GetSqlCode(col.Code));
                ExecSql(sqlStr);
            }
            else
            {
                // Throwing here stops the rest of UpdateXTable and skips SaveToDict in Save.
                throw new Exception(string.Format("数据列“{0}”已有数据，不能做此修改！", col.Code));
            }
        }

        /// <summary>
        /// 添加主键
        /// </summary>
        /// <param name="pkColumnIds"></param>
        public void AddPK(List<Guid> pkColumnIds)
        {
            string pkColStr = string.Empty;
            string colCode = string.Empty;
            foreach (var colId in pkColumnIds)
            {
                // Column ids that have no code in NewDict are skipped, so the key lists only
                // columns the dictionary knows.
                colCode = NewDict.GetColumnCodeById(colId);
                if (!string.IsNullOrEmpty(colCode))
                    pkColStr += SqlBuilder.GetSqlCode(colCode) + ",";
            }
            //去掉“，”
            pkColStr = pkColStr.TrimEnd(',');
            // The constraint is named NewDict.GetPKName(), the same name DropConstraint and
            // ReNameConstraint use in UpdateXTable.
            string sqlStr = string.Format(" ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY ({2})", SqlBuilder.GetSqlCode(NewDict.DictCode), SqlBuilder.GetSqlCode(NewDict.GetPKName()), pkColStr);

            ExecSql(sqlStr);
        }

        /// <summary>
        /// 添加唯一约束
        /// </summary>
        /// <param name="unique"></param>
        public virtual void AddUnique(Unique unique)
        {
            string unique_str = string.Empty;
            string colCode = string.Empty;
            // Uses the same id-to-code step as AddPK; the constraint takes its name from the
            // Unique itself.
            foreach (var colId in unique.ColumnIds)
            {
                colCode = NewDict.GetColumnCodeById(colId);
                if (!string.IsNullOrEmpty(colCode))
                    unique_str += SqlBuilder.GetSqlCode(colCode) + ",";
            }
            //去掉“，”
            unique_str = unique_str.TrimEnd(',');

            string sqlStr = string.Format(" ALTER TABLE {0} ADD CONSTRAINT {1} UNIQUE ({2})", SqlBuilder.GetSqlCode(NewDict.DictCode), SqlBuilder.GetSqlCode(unique.Name), unique_str);

            ExecSql(sqlStr);
        }

        /// <summary>
        /// 添加外键关系
        /// </summary>
        /// <param name="fkRelation"></param>
        public virtual void AddFKRelation(FKRelation fkRelation)
        {
            StringBuilder builder_sql = new StringBuilder();

            BDDict pkDict = null;
            BDDict fkDict = null;

            // A side that points at NewDict uses the in-memory definition, so columns being added
            // in this same save can be resolved. Other tables are loaded by id.
            if (fkRelation.PKTableId == NewDict.Id)
                pkDict = NewDict;
            else
            {
                pkDict = BDDictFactory.GetBDDictById(fkRelation.PKTableId);
            }

            if (fkRelation.FKTableId == NewDict.Id)
                fkDict = NewDict;
            else
            {
                fkDict = BDDictFactory.GetBDDictById(fkRelation.FKTableId);
            }

            // If either table cannot be found, no statement is issued and no error is raised.
            if (pkDict != null && fkDict != null)
            {
                string fkColStr = string.Empty;
                string pkColStr = string.Empty;

                foreach (var colId in fkRelation.FKColumnIds)
                {
                    fkColStr += SqlBuilder.GetSqlCode(fkDict.GetColumnCodeById(colId)) + ",";
                }
                foreach (var colId in fkRelation.PKColumnIds)
                {
                    pkColStr += SqlBuilder.GetSqlCode(pkDict.GetColumnCodeById(colId)) + ",";
                }

                //去掉“，”
                builder_sql.Append(string.Format(" ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY({2}) REFERENCES {3}({4})", SqlBuilder.GetSqlCode(fkDict.DictCode), SqlBuilder.GetSqlCode(fkRelation.Name), fkColStr.TrimEnd(','), SqlBuilder.GetSqlCode(pkDict.DictCode), pkColStr.TrimEnd(',')));

                ExecSql(builder_sql.ToString());
            }
        }

        /// <summary>
        /// 修改数据类型,
        /// </summary>
        public virtual void AlterColumnTypeReq(Column newCol, Column odlCol)
        {
            StringBuilder builder_sql = new StringBuilder();

            // Uses the new column code, relying on AlterColumn having renamed the column first.
            // Nullability is written out every time.
            builder_sql.Append(string.Format("ALTER TABLE {0} ALTER COLUMN {1} {2} ", SqlBuilder.GetSqlCode(NewDict.DictCode),
                SqlBuilder.GetSqlCode(newCol.Code), GetColumnType(newCol)));
            if (newCol.CanNull)
                builder_sql.Append(" NULL");
            else
                builder_sql.Append(" NOT NULL");

            ExecSql(builder_sql.ToString());
        }

        /// <summary>
        /// 生成数据列的SQL字符串
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public virtual string GetColumnStr(Column col)
        {
            StringBuilder builder_sql = new StringBuilder();

            string dataTypeStr = GetColumnType(col);

            //名称，数据类型，是否为空
            builder_sql.Append(string.Format(" {0} {1}", SqlBuilder.GetSqlCode(col.Code), dataTypeStr));
            if (col.CanNull)
                builder_sql.Append(" NULL");
            else
                builder_sql.Append(" NOT NULL");

            return builder_sql.ToString();
        }

        /// <summary>
        /// 获取元数据类型
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public virtual string GetColumnType(Column col)
        {
            // Type is taken as written and a non-zero Length is appended. For example, Type
            // nvarchar with Length 50 gives "nvarchar(50)", and a Length of 0 adds no size.
            string dataTypeStr = col.Type.ToString();
            if (col.Length != 0)
                dataTypeStr += "(" + col.Length + ")";
            if (col.Type == SqlDbType.Decimal.ToString())
            {
                // For Decimal, Length is the precision and DecimalLength the scale: Length 18,
                // DecimalLength 2 gives "Decimal(18,2)". A zero length takes precision 18, as
                // MySqlXTableBuilder does, so the scale is kept.
                dataTypeStr = (col.Length != 0 ? dataTypeStr.TrimEnd(')') : dataTypeStr + "(18") + "," + col.DecimalLength + ")";
            }

            return dataTypeStr;
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="sqlStr"></param>
        public virtual void ExecSql(string sqlStr)
        {
            // Runs through DataBaseExtend.ExecuteScopeNonQuery on the portal database, not on a
            // dictionary database.
            DataBaseExtend.ExecuteScopeNonQuery(AppConfig.PortalDataBase, CommandType.Text, sqlStr);
        }

        /// <summary>
        /// 保存修改
        /// </summary>
        public virtual void Save(string userId, string userName)
        {
            // A null OldDict means the table does not exist yet. The DDL runs before SaveToDict,
            // so a statement that throws leaves the stored dictionary untouched by this call.
            if (OldDict == null)
            {
                CreateXTable();
                NewDict.SaveToDict(userId, userName, true);
            }
            else
            {
                UpdateXTable();
                NewDict.SaveToDict(userId, userName, false);
            }
        }
    }

    /// <summary>
    /// X表生成器(生成数据库表)
    /// </summary>
    public class XTableBuilderFactory
    {
        public static XTableBuilder CreateBuilder(Belbeto.SqlDialect.SqlType sqlType, BDDict newDict, BDDict oldDict)
        {
            // Any type other than Oracle and MySQL, SQL Server included, gets the SQL Server
            // builder.
            if (sqlType == SqlType.Oracle)
            {
                return new OracleXTableBuilder(newDict, oldDict);
            }
            else if (sqlType == SqlType.MySql)
            {
                return new MySqlXTableBuilder(newDict, oldDict);
            }
            else
            {
                return new SqlXTableBuilder(newDict, oldDict);
            }

        }
    }

    /// <summary>
    /// sql server创建X表
    /// </summary>
    /// 注意：sql兼容性要为2000
    /// sqlserver2000及2005修改列名方式，SQL server 2000: dts 导入导出向导，自动生成SQL关键字'rename column'在SQL server 2000环境不可用，
    /// SQL server 2005以上版本:SP_RENAME 和SP_RENAMEDB 已被废弃，会出现在未来版本里不再有的特性。要改变列的名称，请使用 ALTER TABLE。
    /// 取代的是EXEC sp_rename 'table_name'.'column_name', 'new_column_name', 'LOCAL', '1'
    public class SqlXTableBuilder : XTableBuilder
    {
        public SqlXTableBuilder(BDDict newDict, BDDict oldDict)
            : base(newDict, oldDict)
        {

        }

        /// <summary>
        /// 取得SQL构造器
        /// </summary>
        public override SqlBuilder SqlBuilder
        {
            // A new builder is created on each access.
            get { return SqlBuilderFactory.CreateSqlBuilder(SqlType.SqlSever); }
        }

        public override void ReNameTable(string oldCode, string newCode)
        {
            // Single quotes in the names are doubled because the names are written into string
            // literals of the sp_rename call. Null names become empty strings.
            ExecSql(string.Format("EXEC sp_rename '{0}','{1}';", (oldCode ?? string.Empty).Replace("'", "''"), (newCode ?? string.Empty).Replace("'", "''")));
        }

        public override void ReNameColumn(string oldCol, string newCol)
        {
            // The old column is passed as table.column, with the column quoted by SqlBuilder. The
            // new name is passed unquoted, as sp_rename expects for its new-name argument.
            ExecSql(string.Format("EXEC sp_rename '{0}.{1}','{2}','column';", (NewDict.DictCode ?? string.Empty).Replace("'", "''"), (SqlBuilder.GetSqlCode(oldCol) ?? string.Empty).Replace("'", "''"), (newCol ?? string.Empty).Replace("'", "''")));
        }

        public override void ReNameConstraint(string oldName, string newName)
        {
            // The 'object' argument makes sp_rename treat the name as a constraint or other object
            // rather than a column.
            string sqlStr = string.Format("EXEC sp_rename '{0}','{1}','object';", (oldName ?? string.Empty).Replace("'", "''"), (newName ?? string.Empty).Replace("'", "''"));
            ExecSql(sqlStr);
        }
    }
}
