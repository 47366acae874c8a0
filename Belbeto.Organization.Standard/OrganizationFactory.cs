/*
 * Reads organization units from the ORGANIZATIONOFFICIAL table in three ways. SearchOrgUnits and
 * GetOrgOfficialTable return DataTables through AppConfig.PortalDataBase, while CreateOrgUnit
 * looks units up by id or level and maps the rows to OrganizationUnit through Dapper on the
 * default Enterprise Library database. GetOrgOfficialTable builds its WHERE clause from
 * ColumnAttribute metadata on OrganizationDepartment. That clause fills the {0} placeholder of the
 * command text, so the command must pass through SetParamFilter before it runs. GetDeptInfo turns
 * string level codes into integers and feeds them to the level lookup.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Belbeto.Configuration;
using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;
using DBAccess = Microsoft.Practices.EnterpriseLibrary.Data;
using Dapper;
using System.Linq.Expressions;
using System.Reflection;
using System.Data.Common;
using System.Data.Linq.Mapping;

using Belbeto.SqlDialect;

namespace Belbeto.Organization.Standard {
public class OrganizationFactory {
    /// <summary>
    /// Bare parameter name stem; a running index is appended to it for each value that
    /// AddFilterParam binds.
    /// </summary>
    private const string ParamNamePrifex = "paramPrifex";
    /// <summary>
    /// The same stem preceded by the dialect's parameter prefix, used where the parameter appears
    /// inside SQL text; it is computed once when the type is initialized.
    /// </summary>
    private static readonly string ParamPrifex = SqlDialectFactory.DBDialectInstance.ParameterPrefix + ParamNamePrifex;

    /// <summary>
    /// Returns all rows ordered by SORT, or only those whose ORGUNITNAME contains filter. The text
    /// is wrapped in % wildcards and bound as a parameter, and a null or empty filter returns every
    /// row.
    /// </summary>
    public DataTable SearchOrgUnits(string filter) {
        string sql = "Select * From ORGANIZATIONOFFICIAL";
        if(!string.IsNullOrEmpty(filter)) {
            sql += string.Format(" Where ORGUNITNAME Like {0} ", SqlDialectFactory.DBDialectInstance.ParameterPrefix + "filter");
        }

        sql += " Order By SORT";
        var cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);

        if(!string.IsNullOrEmpty(filter))
            AppConfig.PortalDataBase.AddInParameter(cmd, SqlDialectFactory.DBDialectInstance.ParameterPrefix + "filter", DbType.String, "%" + filter + "%");

        return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
    }

    /// <summary>
    /// The key column is chosen by T: Guid matches ORGUNITID, int matches ORGUNITLEVEL, and any
    /// other type returns null without querying. Only rows with FLAG=1 are returned.
    /// </summary>
    public List<OrganizationUnit> CreateOrgUnit<T>(params T[] keyFilter) {
        Type typelKey = typeof(T);
        string key = null;
        if(typelKey == typeof(Guid)) {
            key = "ORGUNITID";
        }
        else if(typelKey == typeof(int)) {
            key = "ORGUNITLEVEL";
        }

        if(string.IsNullOrEmpty(key))
            return null;

        var arrIds = new List<string>(keyFilter.Length);
        foreach(var id in keyFilter) {
            // Values are sent as upper-case strings, e.g. levels 2 and 3 become "2" and "3".
            arrIds.Add(id.ToString().ToUpper());
        }

        List<OrganizationUnit> ret = null;
        var sql = "Select ORGUNITID UNITID,ORGUNITNAME UNITNAME,ORGUNITCODE UNITCODE,ORGUNITLEVEL UNITLEVEL,PARENTID From ORGANIZATIONOFFICIAL Where FLAG=1 And {0} In {1} Order By SORT";
        var db = DBAccess.DatabaseFactory.CreateDatabase();
        using(var conn = db.CreateConnection()) {
            conn.Open();
            // Dapper expands the Ids list into one parameter per element for the In clause.
            ret = conn.Query<OrganizationUnit>(string.Format(sql, key, SqlDialectFactory.DBDialectInstance.ParameterPrefix + "Ids"), new {Ids = arrIds}).ToList();
        }
        return ret;
    }

    /// <summary>
    /// With an empty dictionary the {0} placeholder becomes empty, so every row is returned,
    /// ordered by ORGUNITCODE.
    /// </summary>
    public DataTable GetOrgOfficialTable(Dictionary<string,object> dicFilter) {
        string sql = "SELECT * FROM ORGANIZATIONOFFICIAL{0} ORDER BY ORGUNITCODE ASC";
        var cmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
        SetParamFilter(dicFilter, ref cmd);

        return AppConfig.PortalDataBase.ExecuteDataSet(cmd).Tables[0];
    }

    /// <summary>
    /// Each key must name a property of OrganizationDepartment, and properties without a
    /// ColumnAttribute are skipped. A null value yields COL IS NULL. An array of several values
    /// yields (COL=p0 OR COL=p1), one element yields COL=p0, and an empty array adds nothing.
    /// Clauses are joined by AND, and index runs across all keys so parameter names never repeat.
    /// </summary>
    private static void SetParamFilter(Dictionary<string,object> dicFilter, ref DbCommand cmd) {
        StringBuilder sbFilter = new StringBuilder();
        if(dicFilter.Count > 0) {
            sbFilter.Append(" WHERE ");
            int index = 0;
            Type type = typeof(OrganizationDepartment);
            foreach(var item in dicFilter) {
                var pro = type.GetProperty(item.Key);
                var colattr = (ColumnAttribute)pro.GetCustomAttributes(typeof(ColumnAttribute), false).FirstOrDefault();
                if(colattr == null) continue;

                DbType dbType = DbType.String;
                try {
                    // Takes the text after the last dot as the DbType name, e.g. "DbType.Int32"
                    // gives Int32; a missing or unknown name leaves String.
                    dbType = (DbType)Enum.Parse(typeof(DbType), colattr.DbType.Substring(colattr.DbType.LastIndexOf('.') + 1));
                }
                catch { }
                string colName = colattr.Name;
                if(item.Value != null) {
                    //数组类型--IN查询
                    if(item.Value is System.Array) {
                        var arrValue = (System.Array)item.Value;
                        //多个参数
                        if(arrValue.Length > 1) {
                            var sbTemp = new StringBuilder();
                            sbFilter.Append("(");
                            foreach(var val in arrValue) {
                                sbTemp.Append(string.Format("{0}={1}{2} OR ", colName, ParamPrifex, index));
                                AddFilterParam(cmd, ParamNamePrifex + index, dbType, val);
                                index++;
                            }
                            // TrimEnd strips the trailing O, R and space characters; the last
                            // piece ends in a digit, which stops the trim.
                            sbFilter.Append(sbTemp.ToString().TrimEnd("OR ".ToCharArray()));
                            sbFilter.Append(") AND ");
                        }
                        //一个参数
                        else if(arrValue.Length == 1) {
                            sbFilter.Append(string.Format("{0}={1}{2} AND ", colName, ParamPrifex, index));
                            AddFilterParam(cmd, ParamNamePrifex + index, dbType, arrValue.GetValue(0));
                            index++;
                        }
                    }
                    //单参数参数
                    else {
                        sbFilter.Append(string.Format("{0}={1}{2} AND ", colName, ParamPrifex, index));
                        AddFilterParam(cmd, ParamNamePrifex + index, dbType, item.Value);
                        index++;
                    }
                }
                else {
                    sbFilter.Append(string.Format("{0} IS NULL AND ", colName));
                }
            }
            // Clears the clause when no key added a condition, so no bare WHERE is left.
            if(sbFilter.ToString() == " WHERE ") sbFilter.Length = 0;
        }

        // TrimEnd drops the final AND; each clause ends in a digit, a parenthesis or NULL, none of
        // which is in the trimmed set, so its own text is kept.
        cmd.CommandText = string.Format(cmd.CommandText, sbFilter.ToString().TrimEnd("AND ".ToCharArray()));
    }

    /// <summary>
    /// Guid values are converted through SqlDialectFactory.ConvertGuidToId before binding; other
    /// values are bound as given.
    /// </summary>
    private static void AddFilterParam(DbCommand cmd, string paramName, DbType type, object item) {
        object obj = item;
        if(item is Guid) {
            obj = SqlDialectFactory.ConvertGuidToId((Guid)item);
        }
        AppConfig.PortalDataBase.AddInParameter(cmd, paramName, type, obj);
    }

    /// <summary>
    /// Each mark must parse as an integer, so the lookup filters by ORGUNITLEVEL, e.g. {"2"} finds
    /// level-2 units. Each unit becomes "id|code|name|parentId".
    /// </summary>
    public static string[] GetDeptInfo(string[] mark) {
        var list = new List<string>();
        int[] arrId = new int[mark.Length];
        for(var i=0;i < mark.Length;i++){ arrId[i] = Convert.ToInt32(mark[i]);}
        var deptList = new OrganizationFactory().CreateOrgUnit(arrId);

        foreach(var item in deptList) {
            list.Add(item.UnitId + "|" + item.UnitCode + "|" + item.UnitName + "|" + item.ParentId);
        }

        return list.ToArray();
    }
}
}
