<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Belbeto.Portal.BDM" %>
<%@ Import Namespace="Belbeto.Framework" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<script runat="server">
    // Data connections (BD_DataCon) and lists (BD_List). ?id= runs a list's data set through its connection:
    // SELECT of its enabled fields FROM its tables and joins, ORDER BY its sort fields, with a sum row.
    // ?editor= shows the data sources of a list editor; with &biz= the main table's record of that id.
    // POST action=addcon saves a connection under a name no other one has (CheckName), its password DES-encrypted
    // as GetConnectionString reads it; action=delcon deletes one; the cached connections are then read again.
    DataTable lists, rows, record;
    BDDataSet dataSet;
    BDDataSource dataSource;
    string sql, error;

    protected void Page_Load(object sender, EventArgs e)
    {
        lists = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, "SELECT ListId, BDDataSet FROM BD_List ORDER BY ListId").Tables[0];
        try
        {
            if (Request.Form["action"] == "addcon")
            {
                BDDataCon con = new BDDataCon { Id = SqlDialectFactory.ConvertGuidToId(Guid.NewGuid()), Name = Request.Form["name"], ConnectionString = Request.Form["connectionString"],
                    Password = new SymmetricHelper(EncryptAlgorithm.Des).Encrypt(Request.Form["password"], AppConfig.Instance.RandomDesKey), SqlType = (SqlType)int.Parse(Request.Form["sqlType"]) };
                if (!BDDataConFactory.CheckName(con.Id, con.Name)) throw new ArgumentException("连接名已存在：" + con.Name);
                AppConfig.PortalDataBase.Execute("INSERT INTO BD_DataCon (ID, NAME, ConnectionString, Password, SqlType) VALUES (@Id, @Name, @ConnectionString, @Password, @SqlType)", con);
                BDDataConFactory.ResetDataCons();
            }
            else if (Request.Form["action"] == "delcon")
            {
                BDDataConFactory.DeleteDataCon(Request.Form["conId"]);
                BDDataConFactory.ResetDataCons();
            }
            if (!string.IsNullOrEmpty(Request["id"]))
            {
                dataSet = BDDataSetFactory.GetBDDataSetById(new Guid(Request["id"]));
                sql = "SELECT " + dataSet.GetFields() + " FROM " + dataSet.GetTables();
                List<Column> sort = dataSet.GetSortFields();
                if (sort.Count > 0) sql += " ORDER BY " + string.Join(",", sort.Select(c => dataSet.SqlBuilder.GetSqlCode(c.Code)).ToArray());
                rows = dataSet.AppDataBase.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            if (!string.IsNullOrEmpty(Request["editor"]))
            {
                dataSource = BDDataSource.GetObjectByEditorId(Request["editor"]);
                DataSource main = dataSource.DataSources.FirstOrDefault(s => s.DataSourceType == DataSourceType.MainTable.ToString());
                if (main != null && !string.IsNullOrEmpty(Request["biz"]))
                    record = BDHelper.BuildBizInfo(main.TableCode, main.PKCode, Request["biz"]);
            }
        }
        catch (Exception ex)
        {
            error = ex.Message;
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>数据集</title></head>
<body>
    <% if (error != null) { %><p id="error"><%= HttpUtility.HtmlEncode(error) %></p><% } %>
    <form method="post">
    <table id="connections">
        <% foreach (BDDataCon con in BDDataConFactory.AllDataCons) { %>
        <tr><td><%= HttpUtility.HtmlEncode(con.Name) %></td><td><%= con.SqlType %></td>
            <td><button name="action" value="delcon" onclick="this.form.conId.value='<%= con.Id %>'">删除</button></td></tr>
        <% } %>
    </table>
    <input type="hidden" name="conId" />
    <p><input name="name" placeholder="连接名" /> <input name="connectionString" size="60" placeholder="连接字符串（密码处写 {0}）" />
        <input name="password" type="password" placeholder="密码" />
        <select name="sqlType"><option value="2">MySql</option><option value="0">SqlServer</option><option value="1">Oracle</option></select>
        <button name="action" value="addcon">添加连接</button></p>
    </form>
    <table id="lists">
        <% foreach (DataRow r in lists.Rows) { bool isSet = Convert.ToString(r["BDDataSet"]).StartsWith("<BDDataSet"); %>
        <tr><td><a href="DataSet.aspx?<%= isSet ? "id" : "editor" %>=<%= r["ListId"] %>"><%= r["ListId"] %></a></td><td><%= isSet ? "数据集" : "数据来源" %></td></tr>
        <% } %>
    </table>
    <% if (rows != null) { %>
    <pre id="sql"><%= HttpUtility.HtmlEncode(sql) %></pre>
    <table id="rows">
        <tr><% foreach (BDTable t in dataSet.Tables) foreach (Column c in t.Columns.Where(c => c.Enabled)) { %><th><%= HttpUtility.HtmlEncode(c.Name) %></th><% } %></tr>
        <% foreach (DataRow r in rows.Rows) { %>
        <tr><% foreach (DataColumn dc in rows.Columns) { %><td><%= HttpUtility.HtmlEncode(r[dc]) %></td><% } %></tr>
        <% } %>
        <tr id="sum"><% foreach (BDTable t in dataSet.Tables) foreach (Column c in t.Columns.Where(c => c.Enabled)) { %>
            <td><%= c.AsSum ? rows.Compute("SUM(" + dataSet.GetDataField(c) + ")", "") : "" %></td><% } %></tr>
    </table>
    <% } %>
    <% if (dataSource != null) { %>
    <table id="sources">
        <% foreach (DataSource s in dataSource.DataSources) { %>
        <tr><td><%= HttpUtility.HtmlEncode(s.TableCode) %></td><td><%= HttpUtility.HtmlEncode(s.TableName) %></td><td><%= HttpUtility.HtmlEncode(s.PKCode) %></td><td><%= s.DataSourceType %></td></tr>
        <% } %>
    </table>
    <% } %>
    <% if (record != null) { %>
    <table id="record">
        <% foreach (DataRow r in record.Rows) foreach (DataColumn dc in record.Columns) { %>
        <tr><th><%= dc.ColumnName %></th><td><%= HttpUtility.HtmlEncode(r[dc]) %></td></tr>
        <% } %>
    </table>
    <% } %>
</body>
</html>
