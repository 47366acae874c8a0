/*
 * Reads schema metadata for Oracle dictionaries from the current user's data-dictionary views:
 * column definitions, primary-key and unique-key columns, foreign-key pairs, object names and last
 * DDL time. Every query binds the dictionary code through CreateCommand as :dict_code. Queries
 * with several results open ref cursors as output parameters, and ExecuteDataSet returns one
 * DataTable per cursor. The database queried is the one passed to the constructor, held in the
 * inherited DictDataBase.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Belbeto.Framework;


    public class OracleDictProvider : Belbeto.Portal.BDM.BDDictProvider
    {

        public OracleDictProvider(Database dictDatabase)
        {
            DictDataBase = dictDatabase;
        }

        private DbCommand CreateCommand(string sql, string dictCode)
        {
            DbCommand cmd = DictDataBase.GetSqlStringCommand(sql);
            // OracleParameter binds by name, so this one value serves every :dict_code occurrence
            // in a block; a null code is sent as an empty string.
            var codeIn = new OracleParameter("dict_code", OracleType.VarChar) { Value = dictCode ?? string.Empty };
            cmd.Parameters.Add(codeIn);
            return cmd;
        }

        public override DataSet GetDataColumnsByCode(string dictCode, Belbeto.Portal.BDM.DictType dictType)
        {
            var sql = string.Empty;
            // Table and XTable use a PL/SQL block that fills two cursors: first the column
            // metadata, with column comments as NAME, then the primary-key column names.
            // TABLE_NAME is compared after upper(), so only an upper-case code matches; "orders"
            // would find nothing.
            if (dictType == Belbeto.Portal.BDM.DictType.Table || dictType == Belbeto.Portal.BDM.DictType.XTable)
            {
                sql = @"BEGIN
                              OPEN :struct_out FOR SELECT B.COMMENTS  AS NAME,A.COLUMN_NAME AS CODE,A.DATA_TYPE AS DATATYPE,A.DATA_LENGTH AS MAX_LENGTH,
                              A.DATA_PRECISION AS PRECISION,A.DATA_SCALE AS SCALE,A.NULLABLE AS IS_NULLABLE
                              FROM USER_TAB_COLUMNS A LEFT JOIN USER_COL_COMMENTS B ON A.TABLE_NAME=B.TABLE_NAME 
                              AND A.COLUMN_NAME=B.COLUMN_NAME  WHERE upper(A.TABLE_NAME)=:dict_code;
                              OPEN :pk_out FOR  SELECT A.COLUMN_NAME AS NAME FROM USER_CONS_COLUMNS A, 
                              USER_CONSTRAINTS B  WHERE A.CONSTRAINT_NAME = B.CONSTRAINT_NAME  
                              AND B.CONSTRAINT_TYPE = 'P' AND upper(A.TABLE_NAME) =:dict_code;END;";
            }
            else if (dictType == Belbeto.Portal.BDM.DictType.View)
            {
                // Views get a single query with NAME as NULL, because no comment join is made, so
                // the DataSet holds one table. Any other type leaves sql empty.
                sql = @"SELECT NULL AS NAME,COLUMN_NAME AS CODE,DATA_TYPE AS DATATYPE,DATA_LENGTH AS MAX_LENGTH,
                                      DATA_PRECISION AS PRECISION,DATA_SCALE AS SCALE,NULLABLE AS IS_NULLABLE
                                      FROM USER_TAB_COLUMNS WHERE upper(TABLE_NAME)=:dict_code
                                    ";
            }

            DbCommand cmd = CreateCommand(sql, dictCode);
            if (dictType == Belbeto.Portal.BDM.DictType.Table || dictType == Belbeto.Portal.BDM.DictType.XTable)
            {
                // Cursor output parameters are added only for the block form; each one yields a
                // DataTable in the returned DataSet.
                var structOut = new OracleParameter("struct_out",OracleType.Cursor){Direction = ParameterDirection.Output};
                cmd.Parameters.Add(structOut);

                var containsPk = new OracleParameter("pk_out", OracleType.Cursor) { Direction = ParameterDirection.Output };
                cmd.Parameters.Add(containsPk);
            }

            return DictDataBase.ExecuteDataSet(cmd);
       
           
        }

        public override Dictionary<string, List<string>> GetDataUniquesByCode(string dictCode)
        {
           
                       
                // The block opens name_out with the table's unique constraint names and col_out
                // with every column row of those constraints; both filter on upper(TABLE_NAME).
                var sql = @"BEGIN
                              OPEN :name_out FOR SELECT CONSTRAINT_NAME FROM USER_CONSTRAINTS WHERE upper(TABLE_NAME)=:dict_code AND CONSTRAINT_TYPE='U';
                              OPEN :col_out FOR  SELECT *  FROM USER_CONS_COLUMNS  WHERE CONSTRAINT_NAME
                              IN ( SELECT CONSTRAINT_NAME   FROM USER_CONSTRAINTS  WHERE upper(TABLE_NAME)=:dict_code AND CONSTRAINT_TYPE='U');END;";


            DbCommand cmd = CreateCommand(sql, dictCode);

            var nameOut = new OracleParameter("name_out", OracleType.Cursor) { Direction = ParameterDirection.Output };
            cmd.Parameters.Add(nameOut);

            var colOut = new OracleParameter("col_out", OracleType.Cursor) { Direction = ParameterDirection.Output };
            cmd.Parameters.Add(colOut);

            var ds = DictDataBase.ExecuteDataSet(cmd);
            Dictionary<string, List<string>> dataUniques = new Dictionary<string, List<string>>();
            // The code relies on the name cursor arriving as Tables[0] and the column cursor as
            // Tables[1].
            var nameTable = ds.Tables[0];
            var colTable = ds.Tables[1];
            foreach (DataRow dr in nameTable.Rows)
            {
                var uniqueName = Convert.ToString(dr["CONSTRAINT_NAME"]);
                // Groups columns by constraint by filtering the column table on the constraint's
                // name. For example, constraint UK_A with rows for CODE and YEAR maps UK_A to a
                // list holding CODE and YEAR.
                var uniqueColumns = colTable.Select(string.Format("CONSTRAINT_NAME='{0}'", uniqueName));
                var columnNames = new List<string>();
                foreach (var column in uniqueColumns)
                {
                     columnNames.Add(Convert.ToString(column["COLUMN_NAME"]));
                }
                dataUniques.Add(uniqueName,columnNames);
            }
            return dataUniques;
        }


        public override bool GetDictIsUpdate(string dictId, string dictCode, Belbeto.Portal.BDM.DictType dictType)
        {
            // GetDictTime gives the time recorded for the dictionary; the method returns true only
            // when the object's last DDL change is later than that time.
            var lastUpdateTime = GetDictTime(dictId);
            var sql = string.Empty;
          
            sql = "select last_ddl_time from user_objects where upper(object_name)=:dict_code";
            // ExecuteScalar returns null when no object matches, and Convert.ToDateTime(null)
            // gives DateTime.MinValue, so a missing object yields false.
            var dataUpdateTime = Convert.ToDateTime(DictDataBase.ExecuteScalar(CreateCommand(sql, dictCode)));
            return lastUpdateTime < dataUpdateTime;
        }



        public override DataTable GetTableNames(Belbeto.Portal.BDM.DictType dictType)
        {
            var sql = string.Empty;
            // XTable is read from USER_TABLES like Table.
            if (dictType == Belbeto.Portal.BDM.DictType.Table || dictType == Belbeto.Portal.BDM.DictType.XTable)
            {
                // Table names are returned as stored, while view names go through upper().
                sql = "SELECT TABLE_NAME AS TBNAME FROM USER_TABLES";
            }
            else if (dictType == Belbeto.Portal.BDM.DictType.View)
            {
                sql = "SELECT upper(VIEW_NAME) AS TBNAME FROM USER_VIEWS";
            }
            return DictDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
        }

       

        public override Dictionary<string, List<KeyValues>> GetFkRelationsByCode(string dictCode)
        {

            // Each row pairs a referencing column (B) with the referenced column (C) at the same
            // POSITION of the referenced constraint (R_CONSTRAINT_NAME). Unlike the other queries,
            // A.TABLE_NAME is compared without upper(), so the code must match the stored name
            // exactly.
            var sql = @"SELECT A.CONSTRAINT_NAME,B.TABLE_NAME FK_TABLE,B.COLUMN_NAME FK_COL,C.TABLE_NAME PK_TABLE,C.COLUMN_NAME PK_COL,C.POSITION FROM  USER_CONSTRAINTS A INNER JOIN USER_CONS_COLUMNS B  
    ON A.CONSTRAINT_NAME=B.CONSTRAINT_NAME  INNER JOIN USER_CONS_COLUMNS C ON A.R_CONSTRAINT_NAME=C.CONSTRAINT_NAME 
   WHERE A.TABLE_NAME=:dict_code AND A.CONSTRAINT_TYPE='R' AND B.POSITION=C.POSITION ORDER BY A.CONSTRAINT_NAME,C.POSITION";

            var dt = DictDataBase.ExecuteDataSet(CreateCommand(sql, dictCode)).Tables[0];
            var FkRelations = new Dictionary<string, List<KeyValues>>();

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
                var constraintName = constraint;
                var relations = new List<KeyValues>();
                // Rows for one constraint are sorted by POSITION so the two column lists stay
                // aligned. The name came from dt, so constraintRows[0] exists.
                var constraintRows = dt.Select(string.Format("CONSTRAINT_NAME='{0}'", constraintName), "POSITION");
                var pkTableName = Convert.ToString(constraintRows[0]["PK_TABLE"]);
                var fkTableName = Convert.ToString(constraintRows[0]["FK_TABLE"]);

                List<string> pkValues = new List<string>(), fkValues = new List<string>();
                foreach (var row in constraintRows)
                {
                    pkValues.Add(Convert.ToString(row["PK_COL"]));
                    fkValues.Add(Convert.ToString(row["FK_COL"]));
                }

                // The first entry describes the referenced table and the second the referencing
                // table. For example, FK_ORD_CUST over ORDERS(CUST_ID, REGION) referencing
                // CUSTOMER(ID, REGION) gives [CUSTOMER: ID, REGION] and [ORDERS: CUST_ID, REGION].
                relations.Add(new KeyValues { Key = pkTableName, Values = pkValues });
                relations.Add(new KeyValues { Key = fkTableName, Values = fkValues });
                FkRelations.Add(constraintName, relations);


            }

            return FkRelations;

        }



    }
