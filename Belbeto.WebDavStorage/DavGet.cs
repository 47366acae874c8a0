/*
 * Serves a file's bytes for a WebDAV GET, with the content type taken from the request path. For a
 * temporary resource, an If-None-Match header equal to the resource id returns 304, and an
 * existing temp file on disk is sent. Otherwise, or when that temp file is gone, the file at the
 * stored profile's FilePath is transmitted.
 */
using System;
using System.IO;
using System.Web;
using Belbeto.Portal;
using Belbeto.Portal.ACL;
using Belbeto.FileStorage;

namespace Belbeto.WebDavStorage
{
    public class DavGet : DavMethodBase
    {
        public override int ProcessRequest()
        {
            HttpContext.Response.ContentType = WebDavProcessor.GetMIMEType(HttpContext.Request.Path);

            StoreLogic logic = WebDavHelper.ParseResource(HttpContext.Request.Path);

            FileStorageFactory storeFactory = new FileStorageFactory();

            string tempFileName = null;

            if (logic.IsTemp)
            {
                string etag = HttpContext.Request.Headers["If-None-Match"];
                if (!string.IsNullOrEmpty(etag))
                {
                    // The comparison ignores case and strips only double quotes, so a header "AB"
                    // matches an id of ab.
                    if (string.Compare(etag.Trim('"'), logic.ResourceId.ToString(), true) == 0)
                    {
                        return 304;
                    }
                }

                tempFileName = storeFactory.GetTempFileName(logic.ResourceId);
                if (!File.Exists(tempFileName))
                {
                    tempFileName = null;
                }
            }

            if (tempFileName == null)
            {
                tempFileName = storeFactory.CreateInstance().GetProfile(logic.ResourceId).FilePath;
            }            

            HttpContext.Response.TransmitFile(tempFileName);

            return 200;
        }
    }
}
