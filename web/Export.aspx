<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Belbeto.OpenXmlHelper" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<script runat="server">
    // Export to Excel and Word (001): ?format=xlsx|docx exports the expense tables XFormExpense and XFormExpenseItem
    // (a DataSet: one sheet or table each, titled with the table name; &table=XFormExpense exports that DataTable
    // alone); a POST of html= (with an optional title=) exports an HTML fragment through the HTML converters.
    // The HTML is read unvalidated (Request.Unvalidated), and the page keeps no postback state, so it does not read
    // the validated form either.
    protected override System.Collections.Specialized.NameValueCollection DeterminePostBackMode() { return null; }

    protected void Page_Load(object sender, EventArgs e)
    {
        string format = Request.QueryString["format"] ?? Request.Unvalidated.Form["format"];
        if (format != "xlsx" && format != "docx") return;
        MemoryStream stream;
        string html = Request.Unvalidated.Form["html"];
        if (Request.HttpMethod == "POST" && !string.IsNullOrEmpty(html))
        {
            List<string> titles = new List<string> { Request.Unvalidated.Form["title"] ?? string.Empty };
            stream = format == "xlsx" ? ExcelHelper.ExportToExcel(html, titles) : WordHelper.ExportToWord(html, titles);
        }
        else
        {
            SqlDialectBase db = SqlDialectFactory.DBDialectInstance;
            DataSet ds = new DataSet();
            foreach (string table in new[] { "XFormExpense", "XFormExpenseItem" })
            {
                if (Request.QueryString["table"] != null && Request.QueryString["table"] != table) continue;
                DataTable dt = db.ExecuteDataSet(db.GetSqlStringCommand("SELECT * FROM " + table)).Tables[0].Copy();
                dt.TableName = table;
                ds.Tables.Add(dt);
            }
            if (Request.QueryString["table"] != null && ds.Tables.Count == 1)
                stream = format == "xlsx" ? ExcelHelper.ExportToExcel(ds.Tables[0], true) : WordHelper.ExportToWord(ds.Tables[0], true);
            else
                stream = format == "xlsx" ? ExcelHelper.ExportToExcel(ds, true) : WordHelper.ExportToWord(ds, true);
        }
        Response.Clear();
        Response.ContentType = format == "xlsx" ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" : "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
        Response.AddHeader("Content-Disposition", "attachment; filename=export." + format);
        Response.BinaryWrite(stream.ToArray());
        Response.End();
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>导出</title></head>
<body>
    <p><a href="?format=xlsx">费用 → Excel</a> <a href="?format=docx">费用 → Word</a></p>
    <form method="post">
        <input name="title" placeholder="标题" /><br />
        <textarea name="html" rows="6" cols="60"><table><tr><th>项目</th><th>金额</th></tr><tr><td>出租车</td><td>120</td></tr></table></textarea><br />
        <button name="format" value="xlsx">HTML → Excel</button> <button name="format" value="docx">HTML → Word</button>
    </form>
</body>
</html>
