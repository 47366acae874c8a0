<%@ Page Language="C#" Inherits="Belbeto.Portal.BasePage" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="Belbeto.Portal.BDM" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<script runat="server">
    // Data dictionary (BD_Dict). ?code= reads one definition through BasePage.Dict; POST action=import reads a
    // table of the catalog (portal database, or the data connection ?con=) and saves it as a dictionary;
    // action=delete deletes one; action=build creates a new table (XTable) from a dictionary with the
    // dialect's table builder and shows the DDL the database now holds.
    DataTable dicts;
    DataTable tables;
    string ddl, error;
    bool outdated;
    string code;

    // The page names its dictionary by the code its form posts, else ?code= (or the one just imported/built); BasePage.Dict loads it.
    public override string DictCode { get { return code; } }

    protected void Page_Load(object sender, EventArgs e)
    {
        string con = Request["con"];
        code = Request.Form["code"] ?? Request.QueryString["code"];
        BDDictProvider provider = null;
        try
        {
            provider = BDDictProviderFactory.CreateProvider(con);
            switch (Request.Form["action"])
            {
                case "import":
                    string table = Request.Form["table"];
                    BDDict old = BDDictFactory.GetBDDictByCode(table), dict = old ?? new BDDict();
                    dict.DataConName = con;
                    dict.DictType = DictType.Table;
                    dict.DictCode = table.ToUpper();
                    dict.DictName = string.IsNullOrEmpty(Request.Form["name"]) ? dict.DictName ?? table : Request.Form["name"];
                    dict.Columns = provider.GetColumnsByCode(table, DictType.Table);
                    foreach (Column col in dict.Columns)
                    {
                        Column was = old == null ? null : old.GetColumnByCode(col.Code);
                        if (was != null) col.Id = was.Id;
                        col.DictCode = dict.DictCode;
                    }
                    dict.Uniques = provider.GetDataUniquesByCode(table).Select(u => new Unique { Name = u.Key,
                        ColumnIds = u.Value.Select(c => dict.Columns.First(x => string.Compare(x.Code, c, true) == 0).Id).ToList() }).ToList();
                    dict.ColIndex = dict.Columns.Count;
                    dict.SaveToDict(KPMSUser.Id, KPMSUser.Name, old == null);
                    code = dict.DictCode;
                    break;
                case "delete":
                    BDDict.DeleteDict(new List<string> { Request.Form["id"] });
                    code = null;
                    break;
                case "build":
                    BDDict source = BDDictFactory.GetBDDictByCode(code);
                    var xt = new BDDict { DictType = DictType.XTable, DictCode = Request.Form["newcode"].ToUpper(), DictName = string.IsNullOrEmpty(Request.Form["name"]) ? source.DictName : Request.Form["name"],
                        Columns = source.Columns.Select(c => (Column)c.Clone()).ToList(), Uniques = source.Uniques, ColIndex = source.ColIndex };
                    xt.Columns.ForEach(c => c.DictCode = xt.DictCode);
                    XTableBuilderFactory.CreateBuilder(SqlDialectFactory.DBDialectInstance.SqlDialectType, xt, null).Save(KPMSUser.Id, KPMSUser.Name);
                    code = xt.DictCode;
                    break;
            }
        }
        catch (Exception ex)
        {
            error = ex.Message;
        }
        if (!string.IsNullOrEmpty(code))
        {
            if (Dict != null && Dict.DictType == DictType.XTable)
                ddl = Convert.ToString(AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, "SHOW CREATE TABLE `" + Dict.DictCode.Replace("`", "``") + "`").Tables[0].Rows[0][1]);
            else if (Dict != null && provider != null)
                outdated = provider.GetDictIsUpdate(SqlDialectFactory.ConvertGuidToId(Dict.Id), Dict.DictCode, Dict.DictType);
        }
        dicts = AppConfig.PortalDataBase.ExecuteDataSet(CommandType.Text, "SELECT DictId, DictCode, DictName, DictType, DataConName FROM BD_Dict ORDER BY DictCode").Tables[0];
        try { if (provider != null) tables = provider.GetTableNames(DictType.Table); }
        catch (Exception ex) { error = ex.Message; }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><meta charset="utf-8" /><title>数据字典</title></head>
<body>
    <form id="form1" runat="server">
    <% if (error != null) { %><p id="error"><%= HttpUtility.HtmlEncode(error) %></p><% } %>
    <table id="dicts">
        <% foreach (DataRow r in dicts.Rows) { %>
        <tr><td><a href="Dictionary.aspx?code=<%= HttpUtility.UrlEncode(Convert.ToString(r["DictCode"])) %>"><%= HttpUtility.HtmlEncode(r["DictCode"]) %></a></td>
            <td><%= HttpUtility.HtmlEncode(r["DictName"]) %></td><td><%= (DictType)Convert.ToInt32(r["DictType"]) %></td><td><%= HttpUtility.HtmlEncode(r["DataConName"]) %></td>
            <td><button name="action" value="delete" onclick="this.form.id.value='<%= r["DictId"] %>'">删除</button></td></tr>
        <% } %>
    </table>
    <input type="hidden" name="id" />
    <p>从目录导入：<select name="table"><% if (tables != null) foreach (DataRow r in tables.Rows) { %><option><%= HttpUtility.HtmlEncode(r["tbname"]) %></option><% } %></select>
        <input name="name" placeholder="名称" /> <button name="action" value="import">导入并保存</button></p>
    <% if (Dict != null) { %>
    <h3 id="dict"><%= HttpUtility.HtmlEncode(Dict.DictCode) %> <%= HttpUtility.HtmlEncode(Dict.DictName) %> (<%= Dict.DictType %>)<%= outdated ? " 目录已更新" : "" %></h3>
    <table id="columns">
        <% foreach (Column c in Dict.Columns) { %>
        <tr><td><%= HttpUtility.HtmlEncode(c.Code) %></td><td><%= HttpUtility.HtmlEncode(c.Name) %></td><td><%= c.Type %></td><td><%= c.Length %></td><td><%= c.DecimalLength %></td><td><%= c.CanNull ? "NULL" : "NOT NULL" %></td><td><%= c.IsPK ? "PK" : "" %></td></tr>
        <% } %>
    </table>
    <p>建新表：<input type="hidden" name="code" value="<%= HttpUtility.HtmlEncode(Dict.DictCode) %>" /><input name="newcode" placeholder="表编码" /> <button name="action" value="build">建表</button></p>
    <% } %>
    <% if (ddl != null) { %><pre id="ddl"><%= HttpUtility.HtmlEncode(ddl) %></pre><% } %>
    </form>
</body>
</html>
