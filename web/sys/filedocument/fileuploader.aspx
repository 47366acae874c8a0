<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Belbeto.FileStorage" %>
<%@ Import Namespace="Belbeto.Organization.Standard" %>
<script runat="server">
    // The upload page of LightFileUploader (?fileSourceId=<guid>&fileSourceFlag=&multiselect=1|0&imageType=&hideClose=1):
    // the files sent are stored through file storage (FileStorageFactory) under the source, for the signed-in user,
    // and the source's files are listed. imageType ("jpg,png") limits the files to those types; hideClose=1 leaves
    // out the close button (the dialog that shows the page has its own).
    protected Guid source;
    protected DataTable files;
    protected string message;

    protected void Page_Load(object sender, EventArgs e)
    {
        User user = Belbeto.Portal.PortalAuthentication.GetUserObject(Context);
        source = new Guid(Request.QueryString["fileSourceId"]);
        IFileStorageProvider provider = FileStorageFactory.Factory.CreateInstance();
        if (Request.HttpMethod == "POST")
        {
            for (int i = 0; i < Request.Files.Count; i++)
            {
                HttpPostedFile posted = Request.Files[i];
                if (posted.ContentLength == 0 && string.IsNullOrEmpty(posted.FileName)) continue;
                string type = Path.GetExtension(posted.FileName);
                if (!string.IsNullOrEmpty(Request.QueryString["imageType"]) && Array.IndexOf(Request.QueryString["imageType"].ToLower().Split(','), type.TrimStart('.').ToLower()) < 0)
                {
                    message += "不接受的文件类型 " + posted.FileName + " ";
                    continue;
                }
                FileEntity entity = new FileEntity();
                entity.FileName = Path.GetFileName(posted.FileName);
                entity.FileType = type;
                entity.FileStream = posted.InputStream;
                entity.SourceId = source;
                entity.SourceFlag = Request.QueryString["fileSourceFlag"];
                entity.CreateUserId = new Guid(user.UserId);
                entity.CreateUserName = user.UserName;
                provider.CreateFile(entity);
                FileStorageMgr.CreateFileRelation(entity.FileId, source);
                message += "已保存 " + entity.FileName + " ";
            }
        }
        files = provider.GetProfilesBySourceId(source);
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>上传附件</title></head>
<body>
    <p id="message"><%= HttpUtility.HtmlEncode(message) %></p>
    <form method="post" enctype="multipart/form-data">
        <input type="file" name="file" <%= Request.QueryString["multiselect"] == "0" ? "" : "multiple" %> /> <button>上传</button>
        <% if (Request.QueryString["hideClose"] != "1") { %><button type="button" onclick="window.close()">关闭</button><% } %>
    </form>
    <table id="files">
        <tr><th>文件</th><th>大小</th><th>上传人</th></tr>
        <% foreach (DataRow row in files.Rows) { %>
        <tr><td><%= HttpUtility.HtmlEncode(row["FILENAME"]) %></td><td><%= row["FILESIZE"] %></td><td><%= HttpUtility.HtmlEncode(row["CREATEUSERNAME"]) %></td></tr>
        <% } %>
    </table>
</body>
</html>
