/*
 * Stores field-level and row-level access filters as rows in PORTALACLFILTER and evaluates them
 * for one operator. Each filter pairs an OperatorExp condition, which says whom it applies to,
 * with an ExtendedAttribute XML value. For field filters that value is a Fields list with an
 * IsVisible flag; for row filters it is an Expression element with a Level and a stored SQL
 * condition. GetOperatorDt expands the operator into User/Role/Unit rows, and BuidFieldFilter and
 * BuildRowFilter test each filter's condition against those rows with DataTable.Select. Matching
 * field filters yield column names that BuildFieldAcl applies to a GridView, while matching row
 * filters are ranked by level and merged into one SQL fragment by RowRoleFilterList.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Xml;

using Belbeto.Configuration;
using Belbeto.SOA;
using Belbeto.Portal;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.Organization.Standard;

namespace Belbeto.Portal.ACL
{
    /// <summary>
    /// 数据过滤类
    /// </summary>
    public class FilterController
    {
        /// <summary>
        /// 删除过滤器
        /// </summary>
        /// <param name="filterId">过滤器ID</param>
        public static void DeleteFilter(Guid filterId)
        {
            // The dialect's ParameterIdFlag is used both as the placeholder text inside the
            // statement and as the parameter name in the AddInParameter call below, so both must
            // come from the same property.
            string sqlStr = "DELETE FROM PORTALACLFILTER WHERE FILTERID={0}";
            sqlStr = string.Format(sqlStr, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);

            // The Guid goes through ConvertGuidToId so it is in the same string form as the
            // FILTERID values that the add methods store.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, SqlDialectFactory.DBDialectInstance.ParameterIdFlag, DbType.String, SqlDialectFactory.ConvertGuidToId(filterId));

            // Deleting an id that does not exist affects zero rows; the returned count is
            // discarded, so no error is raised.
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// 获取过滤器列表
        /// </summary>
        /// <param name="securityObjectId">安全对象ID</param>
        /// <param name="type">安全对象类型</param>
        public static DataTable GetFilterList(Guid securityObjectId, ObjectSecurityType type)
        {
            // All rows share one SECURITYOBJECTTYPE here, so the effective order is newest
            // CREATEDATE first; BuildRowFilter re-sorts by level afterwards.
            string sqlStr = "SELECT * FROM PORTALACLFILTER WHERE SECURITYOBJECTID={0} AND SECURITYOBJECTTYPE={1} ORDER BY SECURITYOBJECTTYPE,CREATEDATE DESC";
            // FormatSql is given the logical names objId and type for placeholders {0} and {1};
            // the AddInParameter calls below must use exactly these names.
            sqlStr = SqlDialectFactory.DBDialectInstance.FormatSql(sqlStr, "objId", "type");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(sqlStr);

            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objId", DbType.String, SqlDialectFactory.ConvertGuidToId(securityObjectId));
            // The enum is cast to short for the Int16 parameter, e.g. ObjectSecurityType.Field
            // becomes 4 and Row becomes 3.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "type", DbType.Int16, (short)type);

            // Only the first table of the DataSet is returned; BuidFieldFilter and BuildRowFilter
            // dispose it through a using block.
            return AppConfig.PortalDataBase.ExecuteDataSet(dbCommand).Tables[0];
        }

        /// <summary>
        /// 增加字段过滤器
        /// </summary>
        /// <param name="objSecType">安全对象类型</param>
        /// <param name="securityId">安全对象ID</param>
        /// <param name="operXml">过滤表达式的XML</param>
        /// <param name="fields">字段名</param>
        /// <param name="isVisible">字段是否可见</param>
        /// <param name="remark">备注</param>
        /// <param name="bizId">业务主键</param>
        public static void AddFieldFilter(ObjectSecurityType objSecType, Guid securityId, string operXml, List<string> fields, bool isVisible, string remark, Guid bizId)
        {
            // Builds the ExtendedAttribute XML: fields Name and Salary with isVisible false give a
            // Fields root with IsVisible False and two Field children whose name attributes are
            // Name and Salary.
            XmlDocument extendXml = new XmlDocument();
            //构建可见性节点
            string xmlStr = "<Fields IsVisible='{0}'/>";
            // bool.ToString gives True or False, which Convert.ToBoolean in BuidFieldFilter parses
            // back.
            xmlStr = string.Format(xmlStr, isVisible.ToString());
            extendXml.LoadXml(xmlStr);
            //构建字段节点
            for (int i = 0; i < fields.Count; i++)
            {
                // fields must not be null; an empty list stores a Fields element with no children,
                // so a matching filter hides or shows nothing.
                XmlElement fieldElement = extendXml.CreateElement("Field");
                XmlAttribute fieldAttr = extendXml.CreateAttribute("name");
                // Setting the value through the DOM escapes quotes, ampersands and angle brackets
                // in field names.
                fieldAttr.Value = fields[i];
                fieldElement.Attributes.Append(fieldAttr);
                extendXml.DocumentElement.AppendChild(fieldElement);
            }

            // The names passed to FormatSql map in order to placeholders {0} to {5}: filterId,
            // objId, objType, oper, extend, remark.
            string insertSql = @"INSERT INTO PORTALACLFILTER (FILTERID,SECURITYOBJECTID,SECURITYOBJECTTYPE,OPERATOREXP,EXTENDEDATTRIBUTE,REMARK) 
                           VALUES ({0},{1},{2},{3},{4},{5})";

            insertSql = SqlDialectFactory.DBDialectInstance.FormatSql(insertSql, "filterId", "objId", "objType", "oper", "extend", "remark");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(insertSql);

            // bizId becomes the FILTERID key, so the caller chooses the filter's identity, and the
            // update and delete methods address it by the same Guid.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "filterId", DbType.String, SqlDialectFactory.ConvertGuidToId(bizId));
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objId", DbType.String, SqlDialectFactory.ConvertGuidToId(securityId));

            // Convert module security type to integer since there is no corresponding type in the database.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objType", DbType.Int16, (int)objSecType);
            // Oracle receives the two XML strings as AnsiStringFixedLength and every other dialect
            // as DbType.String; both branches bind the same names.
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "oper", DbType.AnsiStringFixedLength, operXml);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "extend", DbType.AnsiStringFixedLength, extendXml.InnerXml);
            }
            else
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "oper", DbType.String, operXml);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "extend", DbType.String, extendXml.InnerXml);
            }


            AppConfig.PortalDataBase.AddInParameter(dbCommand, "remark", DbType.String, remark);
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// 修改字段过滤器
        /// </summary>
        /// <param name="objSecType">安全对象类型</param>
        /// <param name="securityId">安全对象ID</param>
        /// <param name="operXml">过滤表达式的XML</param>
        /// <param name="fields">字段名</param>
        /// <param name="isVisible">字段是否可见</param>
        /// <param name="remark">备注</param>
        /// <param name="bizId">业务主键</param>
        public static void UpdateFieldFilter(ObjectSecurityType objSecType, Guid securityId, string operXml, List<string> fields, bool isVisible, string remark, Guid bizId)
        {
            // Produces the same Fields XML as AddFieldFilter, so both methods write a shape that
            // BuidFieldFilter can read.
            XmlDocument extendXml = new XmlDocument();
            //构建可见性节点
            string xmlStr = "<Fields IsVisible='{0}'/>";
            xmlStr = string.Format(xmlStr, isVisible.ToString());
            extendXml.LoadXml(xmlStr);
            //构建字段节点
            for (int i = 0; i < fields.Count; i++)
            {
                XmlElement fieldElement = extendXml.CreateElement("Field");
                XmlAttribute fieldAttr = extendXml.CreateAttribute("name");
                fieldAttr.Value = fields[i];
                fieldElement.Attributes.Append(fieldAttr);
                extendXml.DocumentElement.AppendChild(fieldElement);
            }

            // {0} is the FILTERID in the WHERE clause even though it appears last; the placeholder
            // number, not its position in the text, decides which FormatSql name is bound there.
            string updateSql = @"UPDATE PORTALACLFILTER SET SECURITYOBJECTID={1},SECURITYOBJECTTYPE={2},
                          OPERATOREXP={3},EXTENDEDATTRIBUTE={4},REMARK={5} WHERE FILTERID={0}";
            updateSql = SqlDialectFactory.DBDialectInstance.FormatSql(updateSql, "filterId", "objId", "objType", "oper", "extend", "remark");

            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(updateSql);


            // bizId selects the row to overwrite; if no row has that id, nothing is updated and no
            // error is raised.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "filterId", DbType.String, SqlDialectFactory.ConvertGuidToId(bizId));
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objId", DbType.String, SqlDialectFactory.ConvertGuidToId(securityId));

            // Convert module security type to integer since there is no corresponding type in the database.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objType", DbType.Int16, (int)objSecType);
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "oper", DbType.AnsiStringFixedLength, operXml);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "extend", DbType.AnsiStringFixedLength, extendXml.InnerXml);
            }
            else
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "oper", DbType.String, operXml);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "extend", DbType.String, extendXml.InnerXml);
            }

            AppConfig.PortalDataBase.AddInParameter(dbCommand, "remark", DbType.String, remark);
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);

        }
        /// <summary>
        /// 获取操作员的项集
        /// </summary>
        /// <param name="operatorId"></param>
        /// <returns>字段项包含用户id,组织单元id,角色id</returns>
        public static DataTable GetOperatorDt(Guid operatorId)
        {            
            // Builds one row per unit and role combination, with columns named User, Role and Unit
            // from OperatorType.ToString, so stored conditions can refer to them once the @ prefix
            // is stripped.
            DataTable operDt = new DataTable();      
            operDt.Columns.Add(OperatorType.User.ToString());
            operDt.Columns.Add(OperatorType.Role.ToString());
            operDt.Columns.Add(OperatorType.Unit.ToString());

            List<string> roleList = new List<string>();
            List<string> unitList = OrganizationUnit.GetUnitIdsByUserId(operatorId);
            using (DataTable roleDt = Role.GetRolesForUser(operatorId))
            {
                // Duplicate role ids are collapsed, so a role returned twice still produces only
                // one row per unit.
                foreach (DataRow row in roleDt.Rows)
                {
                    string roleId = Convert.ToString(row["RoleId"]);
                    if (!roleList.Contains(roleId))
                    {
                        roleList.Add(roleId);
                    }
                }
            }

            // Rows are the cross product of units and roles. For example, 2 units and 3 roles give
            // 6 rows, and 2 units with no roles give 2 rows with an empty Role. No units give an
            // empty table, against which no filter can match.
            foreach (string unitId in unitList)
            {
                if (roleList.Count == 0)
                {
                    DataRow row = operDt.NewRow();
                    // The User column holds operatorId.ToString(), the lower-case hyphenated Guid
                    // form, so conditions comparing User must use that form.
                    row["User"] = operatorId.ToString();
                    row["Unit"] = unitId;
                    row["Role"] = string.Empty;
                    operDt.Rows.Add(row);
                }
                else
                {
                    foreach (string roleId in roleList)
                    {
                        DataRow row = operDt.NewRow();
                        row["User"] = operatorId.ToString();
                        row["Unit"] = unitId;
                        row["Role"] = roleId;
                        operDt.Rows.Add(row);
                    }
                }
            }                                    

            return operDt;
        }
        /// <summary>
        /// 构建数据列过滤器
        /// </summary>
        /// <param name="operatorId"></param>
        /// <param name="securityObjectId"></param>
        /// <param name="IsVisible">可见性</param>
        public static List<string> BuidFieldFilter(Guid operatorId, Guid securityObjectId, bool IsVisible)
        {
            // Collects the distinct column names of every field filter on the object whose
            // IsVisible flag equals the requested one and whose operator condition matches at
            // least one operator row.
            List<string> colList = new List<string>();
            using (DataTable filterDt = GetFilterList(securityObjectId, ObjectSecurityType.Field))
            {
                // With no field filters on the object, an empty list is returned without loading
                // the operator's units and roles.
                if (filterDt.Rows.Count == 0)
                {
                    return colList;
                }               

                using (DataTable operatorDt = GetOperatorDt(operatorId))//获取操作员的相关信息
                {                
                    foreach (DataRow filterRow in filterDt.Rows)
                    {
                        XmlDocument extendXml = new XmlDocument();
                        extendXml.LoadXml(Convert.ToString(filterRow["ExtendedAttribute"]));
                        // Filters for the other visibility are skipped, which is why BuildFieldAcl
                        // calls this twice, once with false and once with true.
                        bool IsVisbleField = Convert.ToBoolean(extendXml.DocumentElement.Attributes["IsVisible"].Value);
                        if (IsVisbleField != IsVisible)
                        {
                            continue;
                        }

                        bool isMatch = false;

                        string filterExp = Convert.ToString(filterRow["OperatorExp"]);
                        ConditionExp filterCondition = new ConditionExp();
                        filterCondition = filterCondition.Deserialize<ConditionExp>(filterExp);
                        string sqlExp = string.Empty;
                        // If deserialization yields null, sqlExp stays empty, and DataTable.Select
                        // with an empty filter returns all rows, so the filter applies to any
                        // operator who has at least one unit.
                        if (filterCondition != null)
                        {
                            // The condition is rendered in SQL Server syntax because
                            // DataTable.Select evaluates it rather than the database; stripping @
                            // turns parameter names such as @Role into operatorDt column names.
                            sqlExp = filterCondition.BuildSqlStr(SqlType.SqlServer);
                            sqlExp = sqlExp.Replace("@"+OperatorType.User.ToString(), OperatorType.User.ToString());
                            sqlExp = sqlExp.Replace("@" + OperatorType.Role.ToString(), OperatorType.Role.ToString());
                            sqlExp = sqlExp.Replace("@" + OperatorType.Unit.ToString(), OperatorType.Unit.ToString());
                        }
                        // A condition such as Role = 'x' matches if any unit/role row carries that
                        // role.
                        DataRow[] matchRows = operatorDt.Select(sqlExp);
                        isMatch = matchRows.Length>0;

                        if (!isMatch)
                        {
                            continue;
                        }

                        //判断过滤器是否匹配,如果匹配则拆分列并加入返回列表.
                        XmlNodeList nodeList = extendXml.SelectNodes("//Field");
                        foreach (XmlNode node in nodeList)
                        {
                            string colData = node.Attributes["name"].Value;
                            //判断列是否已在列表存在
                            if (IsVisbleField == IsVisible)//可见为true,不可见为false
                            {
                                // IndexOf is case-sensitive, so names differing only in case are
                                // both kept; BuildFieldAcl then compares them to headers
                                // case-insensitively.
                                if (colList.IndexOf(colData) == -1)
                                {
                                    colList.Add(colData);
                                }
                            }
                        }

                    }
                }
            }
            return colList;
        }
        /// <summary>
        /// 根据字段过滤器构建视图列可见性
        /// </summary>
        /// <param name="operatorId"></param>
        /// <param name="securityObjectId"></param>
        /// <param name="gridView"></param>
        public static void BuildFieldAcl(Guid operatorId, Guid securityObjectId, System.Web.UI.WebControls.GridView gridView)
        {
            // Invisible columns are hidden first and visible columns are shown second, so a column
            // named by matching filters of both kinds ends up visible.
            List<string> colList = FilterController.BuidFieldFilter(operatorId, securityObjectId, false);
            //设置不可见列
            foreach (string col in colList)
            {
                int colindex = -1;
                // Headers are compared case-insensitively; if several columns share a header, only
                // the last one found is changed.
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    if (gridView.Columns[i].HeaderText.ToLower() == col.ToLower())
                    {
                        colindex = i;
                    }
                }
                // Names with no matching header are ignored rather than raising an error.
                if (colindex < 0)
                {
                    continue;
                }

                gridView.Columns[colindex].Visible = false;
            }

           //设置可见列
            colList = FilterController.BuidFieldFilter(operatorId, securityObjectId, true);
            foreach (string col in colList)
            {
                int colindex = -1;
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    if (gridView.Columns[i].HeaderText.ToLower() == col.ToLower())
                    {
                        colindex = i;
                    }
                }
                if (colindex < 0)
                {
                    continue;
                }
                gridView.Columns[colindex].Visible = true;                
            }
        }

        /// <summary>
        /// 增加行过滤器
        /// </summary>
        /// <param name="objSecType">安全对象类型</param>
        /// <param name="securityId">安全对象ID</param>
        /// <param name="operXml">过滤表达式的XML</param>
        /// <param name="sqlXml">过滤表达式，SQLWhere语句</param>
        /// <param name="remark">备注</param>
        /// <param name="level">优先等级，数字越大级别越高</param>
        /// <param name="bizId">业务主键</param>
        public static void AddRowFilter(ObjectSecurityType objSecType, Guid securityId, string operXml, string sqlXml, string remark, int level, Guid bizId)
        {
            // Builds ExtendedAttribute as an Expression element carrying the Level attribute, with
            // the condition XML as its text when sqlXml is non-empty. For example, level 5 is
            // stored as Level 5 and read back by BuildRowFilter with Convert.ToInt32.
            XmlDocument extendXml = new XmlDocument();
            //构建等级节点
            string xmlStr = "<Expression  Level='{0}'/>";
            xmlStr = string.Format(xmlStr, Convert.ToString(level));
            extendXml.LoadXml(xmlStr);
            //构建SQL节点
            if (!string.IsNullOrEmpty(sqlXml))
            {
                // Adding sqlXml as a text node escapes its markup, so InnerText in BuildRowFilter
                // returns the original XML string for deserialization.
                XmlText nodeText =  extendXml.CreateTextNode(sqlXml.ToString());
                extendXml.DocumentElement.AppendChild(nodeText);
            }

            string insertSql = @"INSERT INTO PORTALACLFILTER (FILTERID,SECURITYOBJECTID,SECURITYOBJECTTYPE,OPERATOREXP,EXTENDEDATTRIBUTE,REMARK) 
                           VALUES ({0},{1},{2},{3},{4},{5})";

            insertSql = SqlDialectFactory.DBDialectInstance.FormatSql(insertSql, "filterId", "objId", "objType", "oper", "extend", "remark");
            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(insertSql);

            AppConfig.PortalDataBase.AddInParameter(dbCommand, "filterId", DbType.String, SqlDialectFactory.ConvertGuidToId(bizId));
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objId", DbType.String, SqlDialectFactory.ConvertGuidToId(securityId));

            // Convert module security type to integer since there is no corresponding type in the database.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objType", DbType.Int16, (int)objSecType);
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "oper", DbType.AnsiStringFixedLength, operXml);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "extend", DbType.AnsiStringFixedLength, extendXml.InnerXml);
            }
            else
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "oper", DbType.String, operXml);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "extend", DbType.String, extendXml.InnerXml);
            }
                        
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "remark", DbType.String, remark);
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);
        }

        /// <summary>
        /// 修改行过滤器
        /// </summary>
        /// <param name="objSecType">安全对象类型</param>
        /// <param name="securityId">安全对象ID</param>
        /// <param name="operXml">过滤表达式的XML</param>
        /// <param name="sqlXml">过滤表达式，SQLWhere语句</param>
        /// <param name="remark">备注</param>
        /// <param name="level">优先等级，数字越大级别越高</param>
        /// <param name="bizId">业务主键</param>
        public static void UpdateRowFilter(ObjectSecurityType objSecType, Guid securityId, string operXml, string sqlXml, string remark, int level, Guid bizId)
        {
            // Same Expression XML as AddRowFilter; a null or empty sqlXml leaves the element
            // without text, which BuildRowFilter turns into an empty expression.
            XmlDocument extendXml = new XmlDocument();
            //构建等级节点
            string xmlStr = "<Expression  Level='{0}'/>";
            xmlStr = string.Format(xmlStr, Convert.ToString(level));
            extendXml.LoadXml(xmlStr);
            //构建SQL节点
            if (!string.IsNullOrEmpty(sqlXml))
            {
                XmlText nodeText = extendXml.CreateTextNode(sqlXml.ToString());
                extendXml.DocumentElement.AppendChild(nodeText);
            }


            string updateSql = @"UPDATE PORTALACLFILTER SET SECURITYOBJECTID={1},SECURITYOBJECTTYPE={2},
             OPERATOREXP={3},EXTENDEDATTRIBUTE={4},REMARK={5} WHERE FILTERID={0}";

            updateSql = SqlDialectFactory.DBDialectInstance.FormatSql(updateSql, "filterId", "objId", "objType", "oper", "extend", "remark");

            DbCommand dbCommand = AppConfig.PortalDataBase.GetSqlStringCommand(updateSql);


            // The row whose FILTERID equals bizId is overwritten, including its security object id
            // and type.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "filterId", DbType.String, SqlDialectFactory.ConvertGuidToId(bizId));
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objId", DbType.String,  SqlDialectFactory.ConvertGuidToId(securityId));
            
            // Convert module security type to integer since there is no corresponding type in the database.
            AppConfig.PortalDataBase.AddInParameter(dbCommand, "objType", DbType.Int16, (int)objSecType);
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "oper", DbType.AnsiStringFixedLength, operXml);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "extend", DbType.AnsiStringFixedLength, extendXml.InnerXml);
            }
            else
            {
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "oper", DbType.String, operXml);
                AppConfig.PortalDataBase.AddInParameter(dbCommand, "extend", DbType.String, extendXml.InnerXml);
            }

            AppConfig.PortalDataBase.AddInParameter(dbCommand, "remark", DbType.String, remark);
            AppConfig.PortalDataBase.ExecuteNonQuery(dbCommand);
           
        }
      
        /// <summary>
        /// 构建数据行过滤器
        /// </summary>
        /// <param name="operatorId"></param>
        /// <param name="securityObjectId"></param>
        /// <returns></returns>
        public static string BuildRowFilter(Guid operatorId, Guid securityObjectId)
        {
            // Returns an SQL fragment built from the row filters on the object that match the
            // operator; it is empty when the object has no row filters or none match.
            RowRoleFilterList roleFilterList = new RowRoleFilterList();
            string operatorIdStr = SqlDialectFactory.ConvertGuidToId(operatorId);
            using (DataTable filterDt = GetFilterList(securityObjectId, ObjectSecurityType.Row))
            {
                if (filterDt.Rows.Count == 0)
                {
                    return roleFilterList.BuildFilter();
                }               

                using (DataTable operatorDt = GetOperatorDt(operatorId))//获取操作员的相关信息
                {                
                    foreach (DataRow filterRow in filterDt.Rows)
                    {
                        bool isMatch=false;
                        string filterExp = Convert.ToString(filterRow["OperatorExp"]);
                        ConditionExp operatorCondition = new ConditionExp();
                        operatorCondition = operatorCondition.Deserialize<ConditionExp>(filterExp);

                        string sqlExp = string.Empty;
                        // The operator condition is matched against GetOperatorDt as in
                        // BuidFieldFilter, with the same behaviour for a null condition.
                        if (operatorCondition != null)
                        {
                            sqlExp = operatorCondition.BuildSqlStr(SqlType.SqlServer);
                            sqlExp = sqlExp.Replace("@" + OperatorType.User.ToString(), OperatorType.User.ToString());
                            sqlExp = sqlExp.Replace("@" + OperatorType.Role.ToString(), OperatorType.Role.ToString());
                            sqlExp = sqlExp.Replace("@" + OperatorType.Unit.ToString(), OperatorType.Unit.ToString());
                        }
                        DataRow[] matchRows = operatorDt.Select(sqlExp);
                        isMatch = matchRows.Length>0;
                       
                        if (!isMatch)
                        {
                            continue;
                        }

                        //判断过滤器是否匹配,如果匹配则拆分行,解析表达式并发换为具体的SQL语句加入返回表达式.
                        //解析
                        XmlDocument extendXml = new XmlDocument();
                        // ExtendedAttribute is expected to hold the Expression XML written by
                        // AddRowFilter; the Level attribute is read and converted to int.
                        extendXml.LoadXml(Convert.ToString(filterRow["ExtendedAttribute"]));
                        int level = Convert.ToInt32(extendXml.DocumentElement.Attributes["Level"].Value);
                        
                        List<Guid> roleOwner = new List<Guid>();
                        #region 查找过滤器类型设置的角色
                        // InnerText returns the condition XML stored as text by AddRowFilter;
                        // empty text leaves sqlCondition null and the expression empty.
                        string sqlXml = extendXml.DocumentElement.InnerText;
                        ConditionExp sqlCondition=null;
                        if(!string.IsNullOrEmpty(sqlXml)){
                            sqlCondition = new ConditionExp();
                            sqlCondition = sqlCondition.Deserialize<ConditionExp>(sqlXml);
                        }
                        string expression = string.Empty;
                        if(sqlCondition!=null){
                            // Unlike the operator condition, the data condition is rendered in the
                            // configured database dialect, because the resulting fragment is meant
                            // for the database.
                            expression = sqlCondition.BuildSqlStr(SqlDialectFactory.DBDialectInstance.SqlDialectType);
                            bool contain = false;
                             // Owner units are looked up only when the expression uses the
                             // @DeptIdForRole variable.
                             if (expression.Contains("@" + FilterVariable.DeptIdForRole.ToString()))
                            {
                                contain = true;
                            }

                             // The roles come from the @Role item of this filter's operator
                             // condition; for each selected role, Role.GetOwnerUnitForRole
                             // supplies unit ids for this operator, appended without removing
                             // duplicates.
                             if (contain && operatorCondition != null)
                             {
                                 foreach (ConditionItem conditionItem in operatorCondition.Items)
                                 {
                                     if (conditionItem.Code == ("@" + OperatorType.Role.ToString()))
                                     {                                        
                                         if (!string.IsNullOrEmpty(conditionItem.Value))
                                         {
                                             //处理选择角色部门变量
                                             CommonObjectCollection roleCol = CommonObjectCollection.GetObject(conditionItem.Value);
                                             foreach (CommonObject roleEntity in roleCol)
                                             {
                                                 List<Guid> ownerList = Role.GetOwnerUnitForRole(operatorId, new Guid(roleEntity.Id));
                                                 roleOwner.AddRange(ownerList);
                                             }
                                         }
                                     }
                                 }
                             }

                             
                        }
                        #endregion
                       
                        // The filter keeps the operator id, the role units and the raw expression;
                        // variable substitution waits until BuildFilter, after sorting by level.
                        RowRoleFilter roleFilter = new RowRoleFilter();
                        roleFilter.OperatorId = operatorId;
                        roleFilter.RoleOwner = roleOwner;
                        roleFilter.Level = level;
                        roleFilter.Expression = expression;

                        roleFilterList.Add(roleFilter);
                        
                    }
                }
            }
            return roleFilterList.BuildFilter();
        }

        /// <summary>
        /// 行级过滤器包含哪些对象
        /// </summary>
        private class RowRoleFilterList : List<RowRoleFilter>
        {
            /// <summary>
            /// Merges the filters of the highest level into one fragment; every part is prefixed
            /// with " And ", so the result is appended after an existing condition.
            /// </summary>
            public string BuildFilter()
            {
                if (this.Count == 0)
                {
                    return string.Empty;
                }

                // Sort uses RowRoleFilter.CompareTo, which orders levels from high to low;
                // List.Sort is not stable, so filters of equal level may come out in any order.
                this.Sort();

                StringBuilder expBuilder = new StringBuilder();
                int? filterLevel = null;

                foreach (RowRoleFilter filter in this)
                {
                    //如果低于当前过滤器层级则结束构建
                    if (filterLevel != null && filter.Level < filterLevel.GetValueOrDefault() && filterLevel != null)
                    {
                        // After sorting, the first filter with a lower level than its predecessor
                        // ends the loop, so levels 5, 5 and 3 combine only the two level-5
                        // expressions.
                        break;
                    }

                    // The level is recorded even when the expression later turns out empty, so an
                    // empty top-level filter still stops every lower-level one: levels 5 (empty)
                    // and 3 give an empty result.
                    filterLevel = filter.Level;
                    string expStr=string.Empty;
                    // The quoted form '@UserId' is replaced first so the id is not wrapped in a
                    // second pair of quotes; any bare @UserId then gets quotes added, e.g. Creator
                    // = @UserId becomes Creator = '<id>'.
                    expStr = filter.Expression.Replace("'@" + FilterVariable.UserId.ToString()+"'", "'" +SqlDialectFactory.ConvertGuidToId(filter.OperatorId)+"'");
                    expStr = expStr.Replace( "@" + FilterVariable.UserId.ToString(), "'" +SqlDialectFactory.ConvertGuidToId(filter.OperatorId)+"'");

                    // The operator's unit ids are upper-cased, quote-escaped, quoted and
                    // comma-joined, so units a1 and b2 give 'A1','B2'; a user with no units gives
                    // an empty string.
                    if (expStr.IndexOf("@" + FilterVariable.DeptIdForUser.ToString()) >= 0)
                    {
                        List<string> unitIds = OrganizationUnit.GetUnitIdsByUserId(filter.OperatorId);
                        string unitIdsStr = string.Empty;
                        foreach (string unitId in unitIds)
                        {
                            unitIdsStr += "'"+unitId.ToUpper().Replace("'", "''")+"',";
                        }
                        // TrimEnd removes the trailing comma left by the loop.
                        unitIdsStr = unitIdsStr.TrimEnd(new char[] { ',' });

                        // Quoted and bare forms are both replaced by the already-quoted list, so
                        // the list is never double-quoted.
                        expStr = expStr.Replace("'@" + FilterVariable.DeptIdForUser.ToString() + "'", unitIdsStr);
                        expStr = expStr.Replace("@" + FilterVariable.DeptIdForUser.ToString(), unitIdsStr);
                    }
                    // If no role owners were found, the DeptIdForRole variable is replaced by an
                    // empty string literal, which matches no unit.
                    if (filter.RoleOwner.Count >0)
                    {
                        // Role owner unit ids are converted with ConvertGuidToId and quoted but,
                        // unlike user units, not upper-cased; duplicates coming from several roles
                        // stay in the list.
                        string roleOwnerStr = string.Empty;
                        foreach (Guid unitId in filter.RoleOwner)
                        {
                            roleOwnerStr += "'" + SqlDialectFactory.ConvertGuidToId(unitId) + "',";
                        }
                        roleOwnerStr = roleOwnerStr.TrimEnd(new char[] { ',' });
                        expStr = expStr.Replace("'@" + FilterVariable.DeptIdForRole.ToString() + "'", roleOwnerStr);
                        expStr = expStr.Replace("@" + FilterVariable.DeptIdForRole.ToString(), roleOwnerStr);
                    }
                    else
                    {
                        expStr = expStr.Replace("'@" + FilterVariable.DeptIdForRole.ToString() + "'", "''");
                        expStr = expStr.Replace("@" + FilterVariable.DeptIdForRole.ToString(), "''");
                    }

                    if (expStr != string.Empty)
                    {
                        expBuilder.AppendFormat(" And {0}", expStr);
                    }
                }
                return expBuilder.ToString();
            }
        }

        /// <summary>
        /// 行级过滤器对象
        /// </summary>
        private class RowRoleFilter : IComparable
        {
            /// <summary>
            /// Higher values take precedence; only the filters that share the highest level reach
            /// the final fragment.
            /// </summary>
            public int Level { get; set; }
            public Guid OperatorId { get; set; }
            /// <summary>
            /// Unit ids found for the roles in the filter's operator condition; BuildRowFilter sets
            /// it to an empty list when none apply.
            /// </summary>
            public List<Guid> RoleOwner { get; set; }         
            public string Expression { get; set; }

            #region IComparable 成员
            /// <summary>
            /// 降序排序
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public int CompareTo(object obj)
            {
                // Comparing the other object's level to this one reverses the natural order,
                // giving a descending sort by level; an argument of any other type throws
                // InvalidCastException.
                RowRoleFilter temp = (RowRoleFilter)obj;
                return temp.Level.CompareTo(this.Level);
            }

            #endregion
        }        
    }
}
