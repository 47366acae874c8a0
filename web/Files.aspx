<%@ Page Language="C#" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.IO" %>
<%@ Import Namespace="Belbeto.FileStorage" %>
<%@ Import Namespace="Belbeto.Organization.Standard" %>
<%@ Import Namespace="Belbeto.Portal.ACL" %>
<%@ Import Namespace="Belbeto.WebDavStorage" %>
<script runat="server">
    // File storage (FileStorageFactory, disk provider): the files of one source (?source=<guid>), stored
    // for the signed-in user. Upload, download (logged), replace the content, delete, check
    // out and in (versions), and the WebDAV address of each file (/exedav/..., served by WebDavModule).
    protected Guid source;
    protected string login;
    protected User user;
    protected DataTable files;
    protected string message;

    protected IFileStorageProvider Provider
    {
        get { return FileStorageFactory.Factory.CreateInstance(); }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        user = Belbeto.Portal.PortalAuthentication.GetUserObject(Context);
        login = user.LoginId;
        source = string.IsNullOrEmpty(Request["source"]) ? Guid.NewGuid() : new Guid(Request["source"]);
        string action = Request["action"];
        Guid id = string.IsNullOrEmpty(Request["id"]) ? Guid.Empty : new Guid(Request["id"]);

        if (action == "download" || action == "current")
        {
            // download: the version asked for; current: the current version of the file that id belongs to
            byte[] content;
            FileEntity profile = Provider.GetProfile(id);
            if (profile == null) throw new HttpException(404, "No file " + id);
            if (action == "current")
            {
                content = FileStorageFactory.GetCurrentContent(id);
            }
            else
            {
                using (Stream stream = Provider.GetContent(id).FileStream)
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    content = ms.ToArray();
                }
            }
            FileStorageMgr.CreateFileDownloadLog(new Guid(user.UserId), id);
            Response.Clear();
            Response.ContentType = WebDavProcessor.GetMIMEType(profile.FileName);
            Response.AppendHeader("Content-Disposition", "attachment; filename=\"" + HttpUtility.UrlPathEncode(profile.FileName) + "\"");
            Response.BinaryWrite(content);
            Response.End();
            return;
        }

        if (Request.HttpMethod == "POST")
        {
            HttpPostedFile posted = Request.Files["file"];
            if (action == "upload" && posted != null)
            {
                FileEntity entity = new FileEntity();
                entity.FileName = Path.GetFileName(posted.FileName);
                entity.FileType = Path.GetExtension(posted.FileName);
                entity.FileStream = posted.InputStream;
                entity.SourceId = source;
                entity.CreateUserId = new Guid(user.UserId);
                entity.CreateUserName = user.UserName;
                Provider.CreateFile(entity);
                FileStorageMgr.CreateFileRelation(entity.FileId, source);
                message = "已保存 " + entity.FileId;
            }
            else if (action == "update" && posted != null)
            {
                FileEntity profile = Provider.GetProfile(id);
                profile.FilePath = null;
                profile.FileStream = posted.InputStream;
                Provider.UpdateFile(profile);
                message = "已更新 " + id;
            }
            else if (action == "delete")
            {
                Provider.DeleteFile(id);
                message = "已删除 " + id;
            }
            else if (action == "checkout")
            {
                Belbeto.ActionResult result = FileStorageFactory.CheckoutFile(id, user.UserId);
                message = result.ErrCode == 0 ? "已签出，编辑副本 " + result.Content : result.Msg;
            }
            else if (action == "checkin")
            {
                try
                {
                    FileStorageFactory.CheckinFile(Request.Form["label"], user.UserId, Provider.GetProfile(id));
                    message = "已签入，当前版本 " + FileStorageFactory.GetCurrentId(id);
                }
                catch (Exception ex)
                {
                    // e.g. the file is not checked out by this user (P_File_Checkin)
                    message = "签入失败：" + ex.GetBaseException().Message;
                }
            }
        }

        files = Provider.GetProfilesBySourceId(source);
    }

    protected string DavUrl(DataRow row)
    {
        string[] uri = WebDavHelper.GetDavResourceUri(source, new Guid(Convert.ToString(row["FILEID"])),
            Convert.ToString(row["FILENAME"]), login, AccessLevel.Update, false);
        return HttpUtility.UrlPathEncode(uri[0]);
    }
</script>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>文件存储</title></head>
<body>
    <p id="message"><%= HttpUtility.HtmlEncode(message) %></p>
    <form method="post" enctype="multipart/form-data" action="Files.aspx?source=<%= source %>">
        <input type="hidden" name="action" value="upload" /><input type="file" name="file" /> <button>上传</button>
    </form>
    <table id="files">
        <tr><th>文件</th><th>Id</th><th>版本</th><th>标志</th><th>大小</th><th>当前版本</th><th>签出人</th><th></th></tr>
        <% foreach (DataRow row in files.Rows) { string fid = Convert.ToString(row["FILEID"]); string q = "source=" + source + "&amp;id=" + fid; %>
        <tr>
            <td><a href="Files.aspx?action=download&amp;<%= q %>"><%= HttpUtility.HtmlEncode(row["FILENAME"]) %></a></td>
            <td><%= fid %></td><td><%= row["VERLABEL"] %></td><td><%= row["FLAG"] %></td><td><%= row["FILESIZE"] %></td>
            <td><a href="Files.aspx?action=current&amp;<%= q %>"><%= row["CURRENTID"] %></a></td><td><%= row["CHECKOUTUSERID"] %></td>
            <td>
                <a class="dav" href="<%= DavUrl(row) %>">WebDAV</a>
                <form method="post" action="Files.aspx?<%= q %>" style="display:inline"><button name="action" value="checkout">签出</button> <input name="label" size="4" placeholder="版本" /><button name="action" value="checkin">签入</button> <button name="action" value="delete">删除</button></form>
                <form method="post" enctype="multipart/form-data" action="Files.aspx?action=update&amp;<%= q %>" style="display:inline"><input type="file" name="file" /><button>替换内容</button></form>
            </td>
        </tr>
        <% } %>
    </table>
</body>
</html>
