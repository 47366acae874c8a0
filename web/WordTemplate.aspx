<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Data.Common" %>
<%@ Import Namespace="System.Drawing" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Belbeto.OpenXmlHelper" %>
<%@ Import Namespace="Belbeto.SqlDialect" %>
<script runat="server">
    // Word templates (001 WordHelper) on a working copy of App_Data/Templates/Expense.docx: lists its bookmarks and
    // checks the ones this page fills; ?id=<ExpenseId> fills the copy with the expense's fields as text, its
    // XFormExpenseItem rows down the table and a stamp picture, and returns the .docx.
    static readonly List<string> Required = new List<string> { "Title", "Category", "Amount", "ExpenseDate", "ItemText", "ItemAmount", "Stamp" };
    protected List<string> bookmarks;
    protected List<string> missing;
    protected bool complete;
    protected DataTable expenses;

    protected void Page_Load(object sender, EventArgs e)
    {
        string copy = WordHelper.CreateTempFile(Server.MapPath("~/App_Data/Templates/Expense.docx"));
        string stamp = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        try
        {
            bookmarks = WordHelper.GetBookmarks(copy);
            complete = WordHelper.CheckBookmark(copy, Required, out missing);
            SqlDialectBase db = SqlDialectFactory.DBDialectInstance;
            if (string.IsNullOrEmpty(Request["id"]))
            {
                expenses = db.ExecuteDataSet(db.GetSqlStringCommand("SELECT ExpenseId, Title FROM XFormExpense ORDER BY Title")).Tables[0];
                return;
            }
            DbCommand cmd = db.GetSqlStringCommand("SELECT Title, Category, Amount, ExpenseDate FROM XFormExpense WHERE ExpenseId=@id");
            db.AddInParameter(cmd, "id", DbType.String, Request["id"]);
            WordHelper.SetWordBookMarkValue(copy, db.ExecuteDataSet(cmd).Tables[0], false);
            cmd = db.GetSqlStringCommand("SELECT ItemText, Amount AS ItemAmount FROM XFormExpenseItem WHERE ExpenseId=@id ORDER BY ItemText");
            db.AddInParameter(cmd, "id", DbType.String, Request["id"]);
            WordHelper.SetWordBookMarkListValue(copy, db.ExecuteDataSet(cmd).Tables[0], false, false);
            using (Bitmap bmp = new Bitmap(80, 80))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.DrawEllipse(new Pen(Color.Red, 4), 4, 4, 72, 72);
                bmp.Save(stamp, System.Drawing.Imaging.ImageFormat.Png);
            }
            MemoryStream result = WordHelper.SetWordBookMarkPicture(copy, new Hashtable { { "Stamp", stamp } }, new List<Size> { new Size(80, 80) });
            Response.Clear();
            Response.ContentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
            Response.AddHeader("Content-Disposition", "attachment; filename=expense.docx");
            Response.BinaryWrite(result.ToArray());
            Response.End();
        }
        finally
        {
            File.Delete(copy);
            File.Delete(stamp);
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>Word 模板</title></head>
<body>
    <p>书签：<span id="bookmarks"><%= HttpUtility.HtmlEncode(string.Join(", ", bookmarks)) %></span></p>
    <p>检查：<span id="check"><%= complete ? "完整" : "缺少 " + HttpUtility.HtmlEncode(string.Join(", ", missing)) %></span></p>
    <ul>
        <% foreach (DataRow row in expenses.Rows) { %>
        <li><a href="?id=<%= HttpUtility.UrlEncode((string)row["ExpenseId"]) %>"><%= HttpUtility.HtmlEncode(row["Title"]) %></a></li>
        <% } %>
    </ul>
</body>
</html>
