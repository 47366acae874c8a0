/*
 * Handles PUT by saving the request body through the file storage provider. The resource id, link
 * id and user come from the $-delimited path segment parsed by WebDavHelper. An unknown id gets a
 * new file record built from those values; a known id keeps its record and has its content
 * replaced.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Web;
using System.Security.Principal;
using System.Security.AccessControl;

using Belbeto.FileStorage;
using Belbeto.Portal.ACL;
using Belbeto.Organization.Standard;

namespace Belbeto.WebDavStorage
{
    public class DavPut:DavMethodBase
    {
        public override int ProcessRequest()
        {
            Belbeto.FileStorage.FileStorageFactory instance = new Belbeto.FileStorage.FileStorageFactory();
            Belbeto.FileStorage.IFileStorageProvider provider = instance.CreateInstance();
            StoreLogic logic = WebDavHelper.ParseResource(HttpContext.Request.Path);

            Belbeto.FileStorage.FileEntity profile = provider.GetProfile(logic.ResourceId);
            if(profile == null)
            {
                //Put新建不需要Lock操作
                profile = new FileEntity();
                profile.FileId = logic.ResourceId;
                profile.SourceId = logic.LinkId;
                profile.FileName = this.DavResource.DisplayName;
                // New files go under a Form folder named by the current year and month in six
                // digits, as yyyyMM.
                profile.FolderId = "Form\\" + System.DateTime.Now.ToString("yyyyMM");
                profile.SourceFlag = "Form";
                // The creating user is looked up by the login embedded in the path, not by the
                // authenticated request user.
                IUser user = WebDavHelper.GetCurrentUser(logic.UserLoginId);
                profile.CreateUserId = new Guid(user.UserId);
                profile.CreateUserName = user.UserName;

                //1. 删除残留下来的临时文件
                instance.DeleteTempFile(profile.FileId);

                //2. 创建临时文件
                string storeFilePath = instance.CreateTempFile(profile.FileId, HttpContext.Request.InputStream);
                // The stored path returned for the body is recorded before CreateFile so the new
                // record points at that content.
                profile.FilePath = storeFilePath;
                provider.CreateFile(profile);
            }
            else
            {
                //3. 更新文件
                string storeFilePath = instance.CreateTempFile(profile.FileId, HttpContext.Request.InputStream);
                profile.FilePath = storeFilePath;
                provider.UpdateFile(profile);
            }

            // Both branches end with 200 and tell the client to close the connection.
            HttpContext.Response.AddHeader("Connection", "close");
            return 200;
        }
    }
}
