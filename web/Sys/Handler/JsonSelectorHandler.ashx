<%@ WebHandler Language="C#" Class="JsonSelectorHandler" %>
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Web;
using System.Web.Script.Serialization;
using Belbeto.SqlDialect;

/// <summary>
/// The server end of LightObjectSelector in SourceMode.SelectorHandler (016): flag is the selector's HandlerFlag
/// (User: active users; Dept: departments), term the text typed into it (matched against name and code). Answers
/// the matching objects as a JSON array of {id, name, ...attributes}, the attributes the selector copies into its
/// result (ShowAttrs/ResultAttr).
/// </summary>
public class JsonSelectorHandler : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        string flag = context.Request["flag"] ?? string.Empty;
        string sql;
        if (string.Equals(flag, "User", StringComparison.OrdinalIgnoreCase))
            sql = "SELECT u.USERID AS id, u.USERNAME AS name, u.LOGINID AS loginid, o.ORGUNITNAME AS dept FROM ORGANIZATIONUSERS u JOIN ORGANIZATIONOFFICIAL o ON o.ORGUNITID=u.ORGANIZATIONID WHERE u.FLAG=1 AND (u.USERNAME LIKE @term OR u.LOGINID LIKE @term) ORDER BY u.SORT";
        else if (string.Equals(flag, "Dept", StringComparison.OrdinalIgnoreCase))
            sql = "SELECT ORGUNITID AS id, ORGUNITNAME AS name, ORGUNITCODE AS code FROM ORGANIZATIONOFFICIAL WHERE FLAG=1 AND (ORGUNITNAME LIKE @term OR ORGUNITCODE LIKE @term) ORDER BY SORT";
        else
        {
            context.Response.StatusCode = 400;
            return;
        }
        string term = context.Request["term"] ?? string.Empty;
        SqlDialectBase db = SqlDialectFactory.DBDialectInstance;
        DbCommand cmd = db.GetSqlStringCommand(sql);
        db.AddInParameter(cmd, "term", DbType.String, "%" + term + "%");
        List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        foreach (DataRow row in db.ExecuteDataSet(cmd).Tables[0].Rows)
        {
            Dictionary<string, object> item = new Dictionary<string, object>();
            foreach (DataColumn col in row.Table.Columns) item[col.ColumnName] = row[col] == DBNull.Value ? null : row[col];
            rows.Add(item);
        }
        context.Response.ContentType = "application/json";
        context.Response.Write(new JavaScriptSerializer().Serialize(rows));
    }
}
