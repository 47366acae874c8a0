<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Belbeto.FullTextSearch" %>
<script runat="server">
    // Full-text index (LuceneWriter, LuceneSearcher) in the folder of appSetting LuceneIndexPath (~/App_Data/Index):
    // POST adds or replaces a text by id (action=index) or deletes ids (action=delete); ?q= searches, with the
    // matched words highlighted in the title and abstract.
    protected List<IndexFile> hits;
    protected string message;

    // The texts may hold markup: the form is read unvalidated (Request.Unvalidated), and the page keeps no postback
    // state, so it does not read the validated form either.
    protected override System.Collections.Specialized.NameValueCollection DeterminePostBackMode() { return null; }

    protected void Page_Load(object sender, EventArgs e)
    {
        string indexDir = Server.MapPath(PathSetting.LuceneIndexPath ?? "~/App_Data/Index");
        Directory.CreateDirectory(indexDir);
        if (Request.HttpMethod == "POST" && Request.Unvalidated.Form["action"] == "index")
        {
            IndexFile file = new IndexFile { Id = Request.Unvalidated.Form["id"], Name = Request.Unvalidated.Form["name"], Content = Request.Unvalidated.Form["content"], Storage = IndexFile.StorageFlag.BaseFileStorage.ToString() };
            LuceneWriter.CreateIndex(indexDir, new List<IndexFile> { file });
            message = "indexed " + file.Id.ToUpper();
        }
        else if (Request.HttpMethod == "POST" && Request.Unvalidated.Form["action"] == "delete")
        {
            LuceneWriter.DeleteIndex(indexDir, new List<string>(Request.Unvalidated.Form["id"].Split(',')));
            message = "deleted " + Request.Unvalidated.Form["id"];
        }
        if (!string.IsNullOrEmpty(Request.QueryString["q"]))
        {
            hits = Directory.GetFiles(indexDir, "segments*").Length == 0 ? new List<IndexFile>() : LuceneSearcher.SearchIndex(indexDir, Request.QueryString["q"], 100);
            message = hits.Count + " hit(s)";
        }
    }

    // The stored text is shown encoded; only the highlighter's own tags stay markup.
    protected static string Show(string html)
    {
        return HttpUtility.HtmlEncode(html).Replace("&lt;font color=&quot;red&quot;&gt;", "<font color=\"red\">").Replace("&lt;/font&gt;", "</font>");
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>全文检索</title></head>
<body>
    <form method="post">
        <input type="hidden" name="action" value="index" />
        <input name="id" placeholder="编号" /> <input name="name" placeholder="名称" /><br />
        <textarea name="content" rows="4" cols="60" placeholder="内容"></textarea><br />
        <button>建立索引</button>
    </form>
    <form method="post"><input type="hidden" name="action" value="delete" /><input name="id" placeholder="编号,编号" /> <button>删除索引</button></form>
    <form method="get"><input name="q" value="<%= HttpUtility.HtmlAttributeEncode(Request.QueryString["q"]) %>" /> <button>搜索</button></form>
    <p id="message"><%= HttpUtility.HtmlEncode(message) %></p>
    <% if (hits != null) foreach (IndexFile hit in hits) { %>
    <div class="hit"><b><%= Show(hit.Title) %></b> <small><%= hit.Id %> <%= hit.Time %></small><br /><%= Show(hit.Abstract) %></div>
    <% } %>
</body>
</html>
