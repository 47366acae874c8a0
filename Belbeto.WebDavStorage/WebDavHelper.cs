/*
 * Builds and parses the /exedav paths that carry a file's identity. BuildDavHandlePath packs link
 * id, file id, access level, user login and an optional _Temp marker between two $ signs, and
 * ParseResource splits such a path back into a StoreLogic. GetCurrentUser turns the login taken
 * from a path into a user object.
 */
using System;
using System.Web;
using System.Security.Principal;
using System.Xml.Serialization;
using Belbeto.FileStorage;
using Belbeto.Portal.ACL;
using Belbeto.Organization.Standard;
using System.Xml.Schema;


namespace Belbeto.WebDavStorage
{
    /// <summary>
    /// url格式如下：
    /// /exedav/$链接Id_资源Id_授权_用户登录名$/文件名
    /// 其中链接Id是业务(Link的)Id；
    /// 资源Id是文件的Id；
    /// 授权为AccessLevel的名称；
    /// 在用户登录名后面添加_Temp代表此文件是临时文件。
    /// </summary>
    public class WebDavHelper
    {
        public const string WebDavHandlePath = "/exedav";

        public static string BuildDavHandlePath(Guid bizId, Guid fileId,
                                                AccessLevel level, bool isTempFile,
                                                string fileName, string userFlag)
        {
            string tempFolder = null;
            if (isTempFile)
            {
                tempFolder = "_Temp";
            }
            else
            {
                tempFolder = null;
            }
            // fileName follows the closing $ directly, so callers pass it with a leading slash;
            // ids A and B, Authorize, login user1, temp and /a.docx give
            // /exedav/$A_B_Authorize_user1_Temp$/a.docx.
            return WebDavHandlePath + "/$" + bizId + "_" + fileId + "_" + level.ToString() + "_" + userFlag + tempFolder + "$" + fileName;
        }


        public static string[] GetDavResourceUri(Guid bizId, Guid fileId, string templFileName, 
                                        string userLoginId, AccessLevel level, bool isTemp)
        {
            string[] result = new string[2];
            // Index 0 is the full file path; index 1 is the same path ending at the closing $.
            result[0] = BuildDavHandlePath(bizId, fileId, level, isTemp, "/" + templFileName, userLoginId);
            result[1] = BuildDavHandlePath(bizId, fileId, level, isTemp, null, userLoginId);
            return result;
        }

        public static StoreLogic ParseResource(string url)
        {
            StoreLogic cxt = null;
            string[] appStr;
            Guid linkId;
            Guid resourceId;
            AccessLevel access;
            bool isTemp;
            int pos;

            try
            {
                cxt = new StoreLogic();
                // Splitting on $ puts the packed segment at index 1, and splitting that on _
                // yields link id, resource id, access name, login and, if present, Temp, so the
                // login is read as one field free of _.
                appStr = url.Split(new char[] { '$' });
                cxt.LogicFolder = "$" + appStr[1] + "$";
                appStr = appStr[1].Split(new char[] { '_' });
                linkId = new Guid(appStr[0]);
                resourceId = new Guid(appStr[1]);
                // An access name that does not parse falls back to Authorize instead of failing.
                access = AccessLevel.Authorize;
                try
                {
                        access = (AccessLevel)Enum.Parse(typeof(AccessLevel), appStr[2], true);
                }
                catch { }

                isTemp = false;
                if (appStr.Length > 4)
                {
                    isTemp = string.Compare(appStr[4], "Temp", true) == 0;
                }

                cxt.UserLoginId = appStr[3];
                cxt.LinkId = linkId;
                cxt.ResourceId = resourceId;
                cxt.Access = access;
                cxt.IsTemp = isTemp;
                pos = url.IndexOf(WebDavHandlePath);
                // LogicUrl is everything after /exedav/, e.g. $A_B_Authorize_user1$/a.docx.
                cxt.LogicUrl = url.Substring(pos + WebDavHandlePath.Length + 1);
                return cxt;
            }
            catch { }
            // A missing $ segment, an invalid GUID or fewer than four fields throws inside the try
            // and ends here with null.
            return null;
        }

        public static IUser GetCurrentUser(string loginId)
        {
            Belbeto.Organization.Standard.UserFactory instance = new Belbeto.Organization.Standard.UserFactory();
            try
            {
                return instance.CreateUserById<string>(loginId);
            }
            catch
            { }
            // Null is also returned when the user lookup throws.
            return null;
        }
    }
}
