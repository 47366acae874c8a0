/*
 * Answers a WebDAV HEAD with headers only: Content-Type from the request path, then size and
 * last-modified time. A path that does not parse gives 400. Temporary resources take both values
 * from the temp file on disk; others take them from the stored file profile, which also adds
 * Accept-Ranges. A missing temp file or profile yields 404, and a missing temp file is not looked
 * up in the store.
 */
using System;
using System.IO;
using Belbeto.FileStorage;

namespace Belbeto.WebDavStorage
{
    public class DavHead : DavMethodBase
    {
        public override int ProcessRequest()
        {
            HttpContext.Response.AppendHeader("Content-Type", WebDavProcessor.GetMIMEType(HttpContext.Request.Path));
            
            StoreLogic logic = WebDavHelper.ParseResource(HttpContext.Request.Path);
            if (logic == null)
            {
                return 400;
            }

            FileStorageFactory storeFactory = new FileStorageFactory();
            if (logic.IsTemp)
            {
                string tempFileName = storeFactory.GetTempFileName(logic.ResourceId);
                if (File.Exists(tempFileName))
                {
                    FileInfo fi = new FileInfo(tempFileName);
                    HttpContext.Response.AddHeader("Content-Length", Convert.ToString(fi.Length));
                    // {0:R} formats without converting, so the time must already be UTC for the
                    // GMT suffix to be true.
                    HttpContext.Response.AddHeader("Last-Modified", string.Format("{0:R}", fi.LastWriteTimeUtc));
                    return 200;
                }                
            }           
            else
            {
                FileEntity fe = storeFactory.CreateInstance().GetProfile(logic.ResourceId);
                if (fe != null)
                {
                    HttpContext.Response.AddHeader("Content-Length", Convert.ToString(fe.FileSize));
                    HttpContext.Response.AddHeader("Last-Modified", string.Format("{0:R}", fe.LastModifyDate.Value.ToUniversalTime()));
                    HttpContext.Response.AddHeader("Accept-Ranges", "bytes");                   
                    return 200;
                }
            }

            return 404;
        }
    }
}
