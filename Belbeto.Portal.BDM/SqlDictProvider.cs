/*
 * Reads schema metadata for SQL Server dictionaries from catalog views and system tables: column
 * definitions with their descriptions, primary-key and unique-key columns, foreign-key pairs,
 * object names and modify dates. Most queries bind the code as @dictCode through CreateCommand,
 * while unique constraints come from the sp_helpconstraint procedure. It overrides the same
 * BDDictProvider members as the Oracle provider and returns the same shapes: DataSets of columns,
 * maps from constraint name to column lists, and paired key lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Framework;

namespace Belbeto.Portal.BDM
{
    public class SqlDictProvider : BDDictProvider
    {
        public SqlDictProvider(Database dictDatabase)
        {
            DictDataBase = dictDatabase;
        }

        private DbCommand CreateCommand(string sql, string dictCode)
        {
            DbCommand cmd = DictDataBase.GetSqlStringCommand(sql);
            // One named parameter covers every @dictCode reference in a batch; a null code is sent
            // as an empty string.
            cmd.Parameters.Add(new SqlParameter("@dictCode", dictCode ?? string.Empty));
            return cmd;
        }

        public override DataSet GetDataColumnsByCode(string dictCode, DictType dictType)
        {
            var sql =string.Empty;
            if(dictType==DictType.Table||dictType==DictType.XTable)
            {
                // For tables the batch returns two result sets. The first holds column metadata,
                // with each column's MS_Description extended property as Name. The second holds
                // the names of the primary-key index columns. upper(name) is compared to the code,
                // so only an upper-case code matches.
                sql = @"BEGIN
                                    SELECT  e.Value as Name,b.Name as Code, c.Name as DataType, b.max_length,
                                    b.Precision, b.Scale,b.is_nullable FROM 
                                    sys.tables a INNER JOIN sys.columns b on a.object_id=b.object_id inner join 
                                    sys.Types c on c.User_Type_ID=b.User_Type_ID 
                                    left join sys.extended_properties e on b.column_id = e.minor_id 
                                    and e.major_id=b.object_id
                                    and  e.name='MS_Description' WHERE	upper(a.Name)=@dictCode;
                                    SELECT c.name FROM sysindexes i
                                    JOIN sysindexkeys k on i.id = k.id AND i.indid = k.indid
                                    JOIN sysobjects o ON i.id = o.id
                                    JOIN syscolumns c ON i.id=c.id AND k.colid = c.colid
                                    WHERE o.xtype = 'U' 
                                    AND exists(SELECT 1 FROM sysobjects WHERE xtype = 'PK' AND name = 
                                    i.name) AND upper(o.name)=@dictCode;END;";
            }
            else  if(dictType==DictType.View)
            {
                // Views return one result set with Name null; any other type leaves sql empty.
                sql = @"SELECT null as Name,b.Name as Code, c.Name as DataType, b.max_length,
                                    b.Precision, b.Scale,b.is_nullable FROM 
                                    sys.views a INNER JOIN sys.columns b on a.object_id=b.object_id inner join 
                                    sys.Types c on c.User_Type_ID=b.User_Type_ID  WHERE upper(a.Name)=@dictCode;
                                    ";
            }
           
            return DictDataBase.ExecuteDataSet(CreateCommand(sql, dictCode));
        }



        public override Dictionary<string, List<string>> GetDataUniquesByCode(string dictCode)
        {
            // Calls sp_helpconstraint with the code and a null second argument; Enterprise Library
            // discovers the procedure's parameters and binds these values by position.
            var pks = DictDataBase.ExecuteDataSet("SP_HELPCONSTRAINT", new object[] { dictCode, null }).Tables[0];
            var dataUniques=new Dictionary<string,List<string>>();
            // Only rows whose CONSTRAINT_TYPE equals this exact text are kept, and each becomes
            // one entry keyed by the constraint name.
            var rows = pks.Select("CONSTRAINT_TYPE = 'UNIQUE (non-clustered)'");
            foreach (var dr in rows)
            {
                string constraint_name = Convert.ToString(dr["CONSTRAINT_NAME"]);
                string col_str = Convert.ToString(dr["CONSTRAINT_KEYS"]);
                // CONSTRAINT_KEYS is a comma-separated list, e.g. "A, B" gives "A" and "B"; items
                // are trimmed.
                List<string> column_names = col_str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToList();
                dataUniques.Add(constraint_name,column_names);

            }
            return dataUniques;
          
        }
        public override bool GetDictIsUpdate(string dictId, string dictCode, DictType dictType)
        {
            var lastUpdateTime = GetDictTime(dictId);
            var sql = string.Empty;
            // Tables and XTables read modify_date from sys.tables, views from sys.views. The
            // method returns true when the object changed after the time GetDictTime gives for the
            // dictionary.
            if (dictType == DictType.Table || dictType == DictType.XTable)
            {
                sql = "select modify_date from sys.tables where upper(name)=@dictCode";
            }
            else if (dictType == DictType.View)
            {
                sql = "select modify_date from sys.views where upper(name)=@dictCode";
            }
              
            // When no object matches, ExecuteScalar returns null, which converts to
            // DateTime.MinValue, so the method returns false.
            var dataUpdateTime = Convert.ToDateTime(DictDataBase.ExecuteScalar(CreateCommand(sql, dictCode)));
            return lastUpdateTime < dataUpdateTime;
        }



        public override DataTable GetTableNames(DictType dictType)
        {
            var sql = string.Empty;
            if (dictType == DictType.Table || dictType == DictType.XTable)
            {
                // Names are upper-cased and sorted; XType 'U' selects user tables and 'V' selects
                // views.
                sql = "SELECT upper(name) as tbname FROM SysObjects WHERE XType='U' ORDER BY name";
            }
            else if (dictType == DictType.View)
            {
                sql = "SELECT upper(name) as tbname FROM SysObjects WHERE XType='V' ORDER BY name";
            }
            return DictDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

        public override Dictionary<string, List<KeyValues>> GetFkRelationsByCode(string dictCode)
        {
            // Each row is one column pair of a foreign key defined on the table named by the code.
            // B.NAME is compared without upper(), so the code must match the stored name. POSITION
            // is the referencing column's id within its table.
            var sql = @"SELECT A.NAME CONSTRAINT_NAME,D.NAME FK_TABLE,F.NAME PK_TABLE,H.NAME FK_COL,G.NAME PK_COL,C.PARENT_COLUMN_ID POSITION 
FROM SYS.FOREIGN_KEYS A INNER JOIN SYS.OBJECTS B ON A.PARENT_OBJECT_ID=B.OBJECT_ID 
INNER JOIN SYS.FOREIGN_KEY_COLUMNS C ON  A.OBJECT_ID=C.CONSTRAINT_OBJECT_ID
INNER JOIN SYS.TABLES D ON C.PARENT_OBJECT_ID=D.OBJECT_ID 
INNER JOIN SYS.TABLES F ON C.REFERENCED_OBJECT_ID=F.OBJECT_ID 
INNER JOIN SYS.COLUMNS G ON G.OBJECT_ID=F.OBJECT_ID AND G.COLUMN_ID=C.REFERENCED_COLUMN_ID
INNER JOIN SYS.COLUMNS H ON H.OBJECT_ID=D.OBJECT_ID AND H.COLUMN_ID=C.PARENT_COLUMN_ID
WHERE B.NAME=@dictCode ORDER BY  A.NAME,C.CONSTRAINT_COLUMN_ID";

            var dt = DictDataBase.ExecuteDataSet(CreateCommand(sql, dictCode)).Tables[0];
           var FkRelations =new Dictionary<string,List<KeyValues>>();

           // Collects distinct constraint names in first-seen order, which the ORDER BY makes
           // sorted by name.
           var constraintNames = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                var constraintName = Convert.ToString(dr["CONSTRAINT_NAME"]);
                if (!constraintNames.Contains(constraintName))
                {
                     constraintNames.Add(constraintName);
                }
            }

            foreach (var constraint in constraintNames)
            {
             var constraintName=constraint;
             var relations = new List<KeyValues>();
             // Rows are re-sorted by POSITION, the referencing column's id, rather than by key
             // order. The PK and FK lists still line up because each row carries both columns. For
             // example, rows with POSITION 3 (REGION to REGION) and 1 (CUST_ID to ID) yield [ID,
             // REGION] and [CUST_ID, REGION].
             var constraintRows = dt.Select(string.Format("CONSTRAINT_NAME='{0}'", constraintName),"POSITION");
             var pkTableName = Convert.ToString(constraintRows[0]["PK_TABLE"]);
             var fkTableName = Convert.ToString(constraintRows[0]["FK_TABLE"]);

             List<string> pkValues=new List<string>(),fkValues=new List<string>();
             foreach (var row in constraintRows)
             {
                 pkValues.Add(Convert.ToString(row["PK_COL"]));
                 fkValues.Add(Convert.ToString(row["FK_COL"]));
             }

             // Index 0 holds the referenced table and its columns, and index 1 holds the
             // referencing table and its columns.
             relations.Add(new KeyValues { Key = pkTableName, Values = pkValues });
             relations.Add(new KeyValues { Key = fkTableName, Values = fkValues });
             FkRelations.Add(constraintName, relations);


            }
          
            return FkRelations;
        }
    }
}
