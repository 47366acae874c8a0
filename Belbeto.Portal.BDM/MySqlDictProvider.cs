using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Framework;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// MySQL/MariaDB counterpart of the SQL Server reader, using information_schema of the
    /// connection's current database (DATABASE()), so only objects of that schema are seen.
    /// Table and column names are compared upper-cased, like the other readers.
    /// </summary>
    public class MySqlDictProvider : BDDictProvider
    {
        public MySqlDictProvider(Database dictDatabase)
        {
            DictDataBase = dictDatabase;
        }

        /// <summary>
        /// The code is bound as @dictCode; a null code is sent as an empty string so the query
        /// returns no rows.
        /// </summary>
        private DbCommand CreateCommand(string sql, string dictCode)
        {
            DbCommand cmd = DictDataBase.GetSqlStringCommand(sql);
            DictDataBase.AddInParameter(cmd, "dictCode", DbType.String, dictCode ?? string.Empty);
            return cmd;
        }

        /// <summary>
        /// Same shape as the SQL Server reader: Tables[0] one row per column (Name = column comment
        /// or null, Code, DataType, max_length in characters, Precision, Scale, is_nullable YES/NO);
        /// for tables Tables[1] holds the primary key column names. Large-object types report no
        /// length.
        /// </summary>
        public override DataSet GetDataColumnsByCode(string dictCode, DictType dictType)
        {
            const string columns = @"SELECT {0} AS Name, c.COLUMN_NAME AS Code, c.DATA_TYPE AS DataType,
                                    CASE WHEN c.DATA_TYPE IN ('tinytext','text','mediumtext','longtext','tinyblob','blob','mediumblob','longblob','json')
                                         THEN NULL ELSE c.CHARACTER_MAXIMUM_LENGTH END AS max_length,
                                    c.NUMERIC_PRECISION AS `Precision`, c.NUMERIC_SCALE AS Scale, c.IS_NULLABLE AS is_nullable
                                    FROM information_schema.COLUMNS c INNER JOIN information_schema.TABLES t
                                    ON t.TABLE_SCHEMA=c.TABLE_SCHEMA AND t.TABLE_NAME=c.TABLE_NAME
                                    WHERE c.TABLE_SCHEMA=DATABASE() AND t.TABLE_TYPE={1} AND UPPER(c.TABLE_NAME)=UPPER(@dictCode)
                                    ORDER BY c.ORDINAL_POSITION;";
            var sql = string.Empty;
            if (dictType == DictType.Table || dictType == DictType.XTable)
            {
                sql = string.Format(columns, "NULLIF(c.COLUMN_COMMENT,'')", "'BASE TABLE'")
                    + @"SELECT k.COLUMN_NAME AS name FROM information_schema.KEY_COLUMN_USAGE k
                                    WHERE k.TABLE_SCHEMA=DATABASE() AND k.CONSTRAINT_NAME='PRIMARY' AND UPPER(k.TABLE_NAME)=UPPER(@dictCode)
                                    ORDER BY k.ORDINAL_POSITION;";
            }
            else if (dictType == DictType.View)
            {
                // Views get a null Name column, as in the SQL Server reader.
                sql = string.Format(columns, "NULL", "'VIEW'");
            }

            return DictDataBase.ExecuteDataSet(CreateCommand(sql, dictCode));
        }

        /// <summary>
        /// Unique constraints of the table, each with its columns in key order.
        /// </summary>
        public override Dictionary<string, List<string>> GetDataUniquesByCode(string dictCode)
        {
            var sql = @"SELECT tc.CONSTRAINT_NAME, k.COLUMN_NAME FROM information_schema.TABLE_CONSTRAINTS tc
                        INNER JOIN information_schema.KEY_COLUMN_USAGE k ON k.CONSTRAINT_SCHEMA=tc.CONSTRAINT_SCHEMA
                        AND k.TABLE_NAME=tc.TABLE_NAME AND k.CONSTRAINT_NAME=tc.CONSTRAINT_NAME
                        WHERE tc.CONSTRAINT_SCHEMA=DATABASE() AND tc.CONSTRAINT_TYPE='UNIQUE' AND UPPER(tc.TABLE_NAME)=UPPER(@dictCode)
                        ORDER BY tc.CONSTRAINT_NAME, k.ORDINAL_POSITION";
            var dt = DictDataBase.ExecuteDataSet(CreateCommand(sql, dictCode)).Tables[0];
            var dataUniques = new Dictionary<string, List<string>>();
            foreach (DataRow dr in dt.Rows)
            {
                string constraint_name = Convert.ToString(dr["CONSTRAINT_NAME"]);
                List<string> column_names;
                if (!dataUniques.TryGetValue(constraint_name, out column_names))
                {
                    column_names = new List<string>();
                    dataUniques.Add(constraint_name, column_names);
                }
                column_names.Add(Convert.ToString(dr["COLUMN_NAME"]));
            }
            return dataUniques;
        }

        /// <summary>
        /// True when the table was created or last rebuilt by DDL (information_schema CREATE_TIME)
        /// after the time stored for the dictionary. Views carry no such time, so they give false.
        /// </summary>
        public override bool GetDictIsUpdate(string dictId, string dictCode, DictType dictType)
        {
            var lastUpdateTime = GetDictTime(dictId);
            var sql = string.Format(@"SELECT CREATE_TIME FROM information_schema.TABLES
                        WHERE TABLE_SCHEMA=DATABASE() AND TABLE_TYPE={0} AND UPPER(TABLE_NAME)=UPPER(@dictCode)",
                dictType == DictType.View ? "'VIEW'" : "'BASE TABLE'");
            object value = DictDataBase.ExecuteScalar(CreateCommand(sql, dictCode));
            var dataUpdateTime = value == null || value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
            return lastUpdateTime < dataUpdateTime;
        }

        /// <summary>
        /// Upper-cased names of the schema's tables or views, in column tbname.
        /// </summary>
        public override DataTable GetTableNames(DictType dictType)
        {
            var sql = string.Format(@"SELECT UPPER(TABLE_NAME) AS tbname FROM information_schema.TABLES
                        WHERE TABLE_SCHEMA=DATABASE() AND TABLE_TYPE={0} ORDER BY TABLE_NAME",
                dictType == DictType.View ? "'VIEW'" : "'BASE TABLE'");
            return DictDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// Foreign keys of the table: each constraint name maps to the referenced table with its
        /// columns, then the referencing table with its columns, in key order.
        /// </summary>
        public override Dictionary<string, List<KeyValues>> GetFkRelationsByCode(string dictCode)
        {
            var sql = @"SELECT k.CONSTRAINT_NAME, k.TABLE_NAME FK_TABLE, k.REFERENCED_TABLE_NAME PK_TABLE,
                        k.COLUMN_NAME FK_COL, k.REFERENCED_COLUMN_NAME PK_COL, k.ORDINAL_POSITION POSITION
                        FROM information_schema.KEY_COLUMN_USAGE k
                        WHERE k.TABLE_SCHEMA=DATABASE() AND k.REFERENCED_TABLE_NAME IS NOT NULL AND UPPER(k.TABLE_NAME)=UPPER(@dictCode)
                        ORDER BY k.CONSTRAINT_NAME, k.ORDINAL_POSITION";
            var dt = DictDataBase.ExecuteDataSet(CreateCommand(sql, dictCode)).Tables[0];
            var fkRelations = new Dictionary<string, List<KeyValues>>();
            foreach (var group in dt.Rows.Cast<DataRow>().GroupBy(r => Convert.ToString(r["CONSTRAINT_NAME"])))
            {
                var rows = group.OrderBy(r => Convert.ToInt32(r["POSITION"])).ToList();
                var pkValues = rows.Select(r => Convert.ToString(r["PK_COL"])).ToList();
                var fkValues = rows.Select(r => Convert.ToString(r["FK_COL"])).ToList();
                fkRelations.Add(group.Key, new List<KeyValues>
                {
                    new KeyValues { Key = Convert.ToString(rows[0]["PK_TABLE"]), Values = pkValues },
                    new KeyValues { Key = Convert.ToString(rows[0]["FK_TABLE"]), Values = fkValues }
                });
            }
            return fkRelations;
        }
    }
}
