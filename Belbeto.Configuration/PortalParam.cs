/*
 * Loads, saves and deletes a named portal parameter and its list of items in the PortalParam and
 * PortalParamItem tables, building dialect-specific SQL for Oracle, MySQL and a third BEGIN…END
 * batch form. Read looks the parameter up by Id first and by Name second, runs one command that
 * returns two result sets, and hands them to BuildParam, which fills the properties and the Items
 * list. Save reads the stored row and items first, then upserts the parameter, upserts each item
 * and deletes stored items that are no longer in Items, all inside one transaction scope. Save and
 * Delete both clear the PortalParamFactory dictionary after writing.
 */
using System;
using System.Collections.Generic;
using Belbeto.SqlDialect;
using System.Data.Common;
using System.Data;
using System.Data.OracleClient;
using Belbeto.Framework;

namespace Belbeto.Configuration
{
    /// <summary>
    /// 门户参数
    /// </summary>
    public class PortalParam
    {
        /// <summary>
        /// Creates a new parameter with a fresh Guid, so a later Save inserts it unless a row with
        /// that Id already exists.
        /// </summary>
        public PortalParam()
        {
            this.Id = Guid.NewGuid();
            this.Items = new List<PortalParam.Item>();
        }

        /// <summary>
        /// Binds to an existing Id; Read then loads by Id because Id is not Guid.Empty.
        /// </summary>
        public PortalParam(Guid paramId)
        {
            this.Id = paramId;
            Items = new List<PortalParam.Item>();
        }
        /// <summary>
        /// Leaves Id as Guid.Empty, so Read and Delete fall through to the Name lookup; Items stays
        /// null until Read reaches BuildParam, which assigns a new list.
        /// </summary>
        public PortalParam(String paramName)
        {
            this.Name = paramName;
        }

        /// <summary>
        /// 获取或设置标识。
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// 获取或设置名称。
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// 获取或设置所属模块标识。
        /// </summary>
        public Guid ModuleId { get; set; }

        /// <summary>
        /// 获取或设置配置范围。
        /// </summary>
        public ConfigScope Scope { get; set; }

        /// <summary>
        /// 获取或设置参数项集合。
        /// </summary>
        public List<PortalParam.Item> Items { get; set; }

        /// <summary>
        /// 初始化配置对象。
        /// </summary>
        /// <param name="ds"></param>
        private void BuildParam(DataSet ds)
        {
            // Tables[0] holds the parameter row and Tables[1] its items, the same order Read
            // requests them in: cursor order on Oracle, statement order elsewhere.
            DataTable table = ds.Tables[0];
            DataTable itemTable = ds.Tables[1];
            // The list is replaced even when no parameter row is found, so an unknown Id or Name
            // leaves Items empty while Id and Name keep their prior values.
            this.Items = new List<Item>();
            if (table.Rows.Count != 0)
            {
                // Only the first parameter row is used; every item row is added without checking
                // its ParamId against it.
                DataRow row = table.Rows[0];
                this.Id = new Guid(Convert.ToString(row["ParamId"]));
                this.Name = Convert.ToString(row["ParamName"]);
                // A null or empty ModuleId column leaves ModuleId at its current value, which is
                // Guid.Empty for a fresh object; this matches Save, which writes null for
                // Guid.Empty.
                if (!string.IsNullOrEmpty(Convert.ToString(row["ModuleId"])))
                    this.ModuleId = new Guid(Convert.ToString(row["ModuleId"]));
                // Parsing ignores case and throws if the stored text is not a ConfigScope name;
                // Save writes the value with Scope.ToString().
                this.Scope = (ConfigScope)Enum.Parse(typeof(ConfigScope), Convert.ToString(row["ParamScope"]), true);

                PortalParam.Item item;
                Int32 flag;
                foreach (DataRow itemRow in itemTable.Rows)
                {
                    item = new PortalParam.Item();
                    item.Id = new Guid(Convert.ToString(itemRow["ItemId"]));
                    item.Text = Convert.ToString(itemRow["ItemText"]);
                    item.Value = Convert.ToString(itemRow["ItemValue"]);
                    item.Sort = Convert.ToInt32(itemRow["Sort"]);
                    // Any stored flag other than Efficacy, whatever its number, is mapped to
                    // Failure.
                    flag = Convert.ToInt32(itemRow["flag"]);
                    if (flag == (Int32)Belbeto.Framework.PortalDataFlag.Efficacy)
                        item.Flag = Belbeto.Framework.PortalDataFlag.Efficacy;
                    else
                        item.Flag = Belbeto.Framework.PortalDataFlag.Failure;
                    this.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// 保存。
        /// </summary>
        public void Save()
        {
            // The first batch returns three result sets: the count of other parameters with this
            // Name, the stored row for this Id, and that row's stored items. All three are read
            // before the transaction begins.
            String sql = String.Empty;
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                // On Oracle the batch is an anonymous block that opens three ref cursors; they are
                // bound below as output parameters, so ExecuteDataSet returns them as Tables[0] to
                // Tables[2].
                sql = @"BEGIN  OPEN :cur_count FOR SELECT COUNT(*) FROM PortalParam WHERE ParamId<>{1} AND ParamName={0};
                        OPEN :cur_param FOR  SELECT * FROM PortalParam WHERE ParamId={1};
                        OPEN :cur_item FOR  SELECT * FROM PortalParamItem WHERE ParamId={1};END;";
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                sql = @"SELECT COUNT(*) FROM PortalParam WHERE ParamId<>{1} AND ParamName={0};
                        SELECT * FROM PortalParam WHERE ParamId={1};
                        SELECT * FROM PortalParamItem WHERE ParamId={1};";
            }
            else
            {
                sql = @"BEGIN  SELECT COUNT(*) FROM PortalParam WHERE ParamId<>{1} AND ParamName={0};
                           SELECT * FROM PortalParam WHERE ParamId={1};
                           SELECT * FROM PortalParamItem WHERE ParamId={1};END;";
            }
            // FormatSql fills the placeholders in the order the names are given, so {0} pairs with
            // p_name and {1} with p_id, matching the parameters added next.
            sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "p_name", "p_id");
            DbCommand command = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            AppConfig.PortalDataBase.AddInParameter(command, "p_name", DbType.String, this.Name);
            AppConfig.PortalDataBase.AddInParameter(command, "p_id", DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                OracleParameter pCountCur = new OracleParameter("cur_count", OracleType.Cursor);
                pCountCur.Direction = ParameterDirection.Output;
                command.Parameters.Add(pCountCur);

                OracleParameter pParamCur = new OracleParameter("cur_param", OracleType.Cursor);
                pParamCur.Direction = ParameterDirection.Output;
                command.Parameters.Add(pParamCur);

                OracleParameter pItemCur = new OracleParameter("cur_item", OracleType.Cursor);
                pItemCur.Direction = ParameterDirection.Output;
                command.Parameters.Add(pItemCur);
            }
            DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(command);
            // A duplicate name on a different Id aborts the call before any write. The row with
            // the same Id is excluded by ParamId<>{1}, so saving an existing parameter again does
            // not raise this error.
            if (Convert.ToInt32(ds.Tables[0].Rows[0][0]) > 0)
                throw new Exception(String.Format("已存在名为“{0}”的参数。", this.Name));

            DataTable table = ds.Tables[1], itemTable = ds.Tables[2];
            using (DBTransScope scope = new DBTransScope())
            {
                try
                {
                    scope.BeginTrans();
                    //是否已存在的数据
                    String itemSql = String.Empty;
                    // With no stored row for this Id, the parameter is inserted with the
                    // database's current time as CreateDate; otherwise it is updated and
                    // CreateDate keeps its stored value.
                    if (table.Rows.Count == 0)
                    {
                        itemSql = @"INSERT INTO PortalParam (ParamId,ParamName,ModuleId,ParamScope,CreateDate)
                                   VALUES ({0},{1},{2},{3}," + SqlDialectFactory.DBDialectInstance.NowDateFunction + ")";
                    }
                    else
                    {
                        itemSql = @"UPDATE PortalParam SET ParamName={1},ModuleId={2},ParamScope={3} WHERE ParamId={0}";
                    }
                    // Placeholder order here is paramId, paramName, moduleId, paramScope, so in
                    // the UPDATE statement {0} is the key in the WHERE clause.
                    itemSql = SqlDialectFactory.DBDialectInstance.FormatSql(itemSql, "paramId", "paramName", "moduleId", "paramScope");
                    DbCommand itemCommand = AppConfig.PortalDataBase.GetSqlStringCommand(itemSql);
                    AppConfig.PortalDataBase.AddInParameter(itemCommand, "paramId", DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
                    AppConfig.PortalDataBase.AddInParameter(itemCommand, "paramName", DbType.String, this.Name);
                    // Guid.Empty is stored as null rather than as a converted empty id.
                    AppConfig.PortalDataBase.AddInParameter(itemCommand, "moduleId", DbType.String, (this.ModuleId == Guid.Empty) ? null : SqlDialectFactory.ConvertGuidToId(this.ModuleId));
                    AppConfig.PortalDataBase.AddInParameter(itemCommand, "paramScope", DbType.String, this.Scope.ToString());

                    // Runs through the enclosing DBTransScope, so every write of this Save commits
                    // or rolls back together.
                    itemCommand.ExecuteScopeNonQuery(AppConfig.PortalDataBase);
                    //----------------保存参数项--------------------

                    foreach (PortalParam.Item item in this.Items)
                    {
                        itemSql = String.Empty;
                        // The lookup is against the items read before the transaction: a match
                        // updates that row and no match inserts one. Items made by the Item
                        // constructor carry a new Guid and are therefore inserted.
                        DataRow[] itemRows = itemTable.Select(string.Format("ItemId='{0}'", item.Id));
                        if (itemRows.Length == 0)
                        {
                            itemSql = @"INSERT INTO PortalParamItem (ItemId,ParamId,ItemValue,ItemText,Sort,Flag)
                                   VALUES ({0},{1},{2},{3},{4},{5})";
                        }
                        else
                        {
                            itemSql = @"UPDATE PortalParamItem SET ParamId={1},ItemValue={2},
                                    ItemText={3},Sort={4},Flag={5} WHERE ItemId={0}";
                        }
                        itemSql = SqlDialectFactory.DBDialectInstance.FormatSql(itemSql, "itemId", "paramId", "itemValue", "itemText", "sort", "flag");
                        itemCommand = AppConfig.PortalDataBase.GetSqlStringCommand(itemSql);
                        AppConfig.PortalDataBase.AddInParameter(itemCommand, "itemId", DbType.String, SqlDialectFactory.ConvertGuidToId(item.Id));
                        AppConfig.PortalDataBase.AddInParameter(itemCommand, "paramId", DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
                        AppConfig.PortalDataBase.AddInParameter(itemCommand, "itemValue", DbType.String, item.Value);
                        AppConfig.PortalDataBase.AddInParameter(itemCommand, "itemText", DbType.String, item.Text);
                        AppConfig.PortalDataBase.AddInParameter(itemCommand, "sort", DbType.Int32, item.Sort);
                        // Flag is written as its enum number, which BuildParam reads back by
                        // comparing it with Efficacy.
                        AppConfig.PortalDataBase.AddInParameter(itemCommand, "flag", DbType.Int32, (Int32)item.Flag);
                        itemCommand.ExecuteScopeNonQuery(AppConfig.PortalDataBase);

                    }
                    //删除已删除项
                    foreach (DataRow row in itemTable.Rows)
                    {
                        // A stored item missing from Items is deleted only when its flag equals
                        // Efficacy. For example, with stored A, C (Efficacy) and D (another flag)
                        // and Items holding A and a new B: A is updated, B inserted, C deleted and
                        // D kept.
                        List<Item> list = this.Items.FindAll(s => s.Id == new Guid(Convert.ToString(row["ItemId"])));
                        if ((list == null || list.Count == 0) && Convert.ToInt32(row["Flag"]) == (Int32)Belbeto.Framework.PortalDataFlag.Efficacy)
                        {
                            itemSql = @"DELETE FROM PortalParamItem  WHERE ItemId={0}";
                            itemSql = SqlDialectFactory.DBDialectInstance.FormatSql(itemSql, "itemId");
                            itemCommand = AppConfig.PortalDataBase.GetSqlStringCommand(itemSql);
                            // The id is passed as the stored column text, not converted again from
                            // a Guid.
                            AppConfig.PortalDataBase.AddInParameter(itemCommand, "itemId", DbType.String, Convert.ToString(row["ItemId"]));
                            itemCommand.ExecuteScopeNonQuery(AppConfig.PortalDataBase);
                        }

                    }

                    // The cached dictionary is cleared inside the try before Commit, so the next
                    // factory lookup reloads from the database.
                    PortalParamFactory.ClearDict();   
                    scope.Commit();
                }
                catch (Exception ex)
                {
                    // Any failure, including one in ClearDict, rolls back every insert, update and
                    // delete of this call before the exception is rethrown.
                    scope.Rollback();
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 读取配置。
        /// </summary>
        public void Read()
        {
            String sql = String.Empty;
            DbCommand command = null;
            // Id takes precedence over Name; with Id empty and Name null no command is built and
            // the object is left unchanged.
            if (this.Id != Guid.Empty)
            {
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
                {
                    // Only item rows with Flag=1 are returned, ordered by Sort, so Items comes
                    // back already sorted.
                    sql = @"BEGIN
                     OPEN :cur_param FOR SELECT * FROM PortalParam WHERE ParamId={0};
                     OPEN :cur_item FOR SELECT * FROM PortalParamItem WHERE ParamId={0} AND Flag=1 ORDER BY Sort;END;";
                }
                else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    sql = @"SELECT * FROM PortalParam WHERE ParamId={0};
                            SELECT * FROM PortalParamItem WHERE ParamId={0} AND Flag=1 ORDER BY Sort;";
                }
                else
                {
                    sql = @"BEGIN
                            SELECT * FROM PortalParam WHERE ParamId={0};
                            SELECT * FROM PortalParamItem WHERE ParamId={0} AND Flag=1 ORDER BY Sort;END;";
                }
                // ParameterIdFlag serves both as the text placed into {0} and as the parameter
                // name, so the marker and the parameter always agree.
                sql = string.Format(sql, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                command = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(command, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
            }
            else if (this.Name != null)
            {
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
                {
                    // Items are matched through a subquery on the name, because the parameter's Id
                    // is not known in this branch.
                    sql = @"BEGIN
                    OPEN :cur_param FOR SELECT * FROM PortalParam WHERE ParamName={0};
                    OPEN :cur_item FOR SELECT * FROM PortalParamItem WHERE ParamId IN (SELECT ParamId FROM PortalParam WHERE ParamName={0}) AND Flag=1 ORDER BY Sort;END;";
                }
                else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    sql = @"SELECT * FROM PortalParam WHERE ParamName={0};
                     SELECT * FROM PortalParamItem WHERE ParamId IN (SELECT ParamId FROM PortalParam WHERE ParamName={0}) AND Flag=1 ORDER BY Sort;";
                }
                else
                {
                    sql = @"BEGIN
                     SELECT * FROM PortalParam WHERE ParamName={0};
                     SELECT * FROM PortalParamItem WHERE ParamId IN (SELECT ParamId FROM PortalParam WHERE ParamName={0}) AND Flag=1 ORDER BY Sort;END;";
                }
                sql = SqlDialectFactory.DBDialectInstance.FormatSql(sql, "p_name");
                command = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(command, "p_name", DbType.String, this.Name);
            }
            if (command != null)
            {
                // The two cursors are bound in the same order as the OPEN statements, which gives
                // Tables[0] and Tables[1].
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
                {
                    OracleParameter pParamCur = new OracleParameter("cur_param", OracleType.Cursor);
                    pParamCur.Direction = ParameterDirection.Output;
                    command.Parameters.Add(pParamCur);

                    OracleParameter pItemCur = new OracleParameter("cur_item", OracleType.Cursor);
                    pItemCur.Direction = ParameterDirection.Output;
                    command.Parameters.Add(pItemCur);
                }

                // The DataSet is disposed after BuildParam has copied its values into this object.
                using (DataSet ds = AppConfig.PortalDataBase.ExecuteDataSet(command))
                {
                    this.BuildParam(ds);
                }
            }
        }
        /// <summary>
        /// 删除参数。
        /// </summary>
        public void Delete()
        {
            DbCommand command = null;
            String sql;
            if (this.Id != Guid.Empty)
            {
                // Items are deleted before the parameter row, within one batch; the non-MySQL form
                // wraps both statements in a BEGIN…END block. Every item is removed whatever its
                // flag, and no DBTransScope is used here.
                sql = @"BEGIN
                                               DELETE FROM PORTALPARAMITEM WHERE ParamId={0};
                                               DELETE FROM PORTALPARAM WHERE ParamId={0};END;";
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    sql = @"DELETE FROM PORTALPARAMITEM WHERE ParamId={0};
                            DELETE FROM PORTALPARAM WHERE ParamId={0};";
                }
                sql = String.Format(sql, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                command = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(command, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(this.Id));
            }
            else if (this.Name != null)
            {
                sql = @"BEGIN
                                               DELETE FROM PORTALPARAMITEM WHERE PARAMID IN(SELECT PARAMID FROM PORTALPARAM WHERE PARAMNAME={0});
                                               DELETE FROM PORTALPARAM WHERE ParamName={0};END;";
                if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
                {
                    sql = @"DELETE FROM PORTALPARAMITEM WHERE PARAMID IN(SELECT PARAMID FROM PORTALPARAM WHERE PARAMNAME={0});
                            DELETE FROM PORTALPARAM WHERE ParamName={0};";
                }
                // The name is bound under the ParameterIdFlag parameter name, the same marker that
                // the SQL text receives.
                sql = String.Format(sql, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);
                command = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
                AppConfig.PortalDataBase.AddInParameter(command, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, this.Name);
            }
            if (command != null)
            {
                // The cache is cleared only when a command ran; with neither Id nor Name set,
                // nothing is deleted or cleared.
                AppConfig.PortalDataBase.ExecuteNonQuery(command);
                PortalParamFactory.ClearDict();
            }
        }

        /// <summary>
        /// 门户参数的参数项。
        /// 属于门户参数对象的内部类。
        /// </summary>
        public class Item : Belbeto.Framework.ISort
        {
            /// <summary>
            /// A new item gets a fresh Guid and the Efficacy flag, so Save inserts it with that
            /// flag unless the caller changes it first.
            /// </summary>
            public Item()
            {
                this.Id = Guid.NewGuid();
                this.Flag = PortalDataFlag.Efficacy;
            }

            /// <summary>
            /// 获取或设置参数项标识。
            /// </summary>
            public Guid Id { get; set; }

            /// <summary>
            /// 获取或设置值。
            /// </summary>
            public String Value { get; set; }

            /// <summary>
            /// 获取或设置文本。
            /// </summary>
            public String Text { get; set; }

            /// <summary>
            /// 获取或设置排序号。
            /// </summary>
            public int Sort { get; set; }

            /// <summary>
            /// 获取或设置状态。
            /// </summary>
            public PortalDataFlag Flag { get; set; }
            #region ISort 成员

            /// <summary>
            /// Orders items by Sort in ascending order; equal Sort values compare as equal, and a
            /// null other throws.
            /// </summary>
            public int CompareTo(ISort other)
            {
                return this.Sort.CompareTo(other.Sort);
            }

            #endregion

        }
    }
}
