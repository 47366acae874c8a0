/*
 * Offers a second dispatch path that takes a context directly. It supports only GET, HEAD,
 * OPTIONS, PROPFIND and PUT, and answers 405 for other methods that HttpMethods knows. It also
 * holds a static table mapping six document extensions to MIME types.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Web;

namespace Belbeto.WebDavStorage
{
    public class WebDavProcessor
    {
        public static Dictionary<string, string> SupportedMIMEDict;

        static WebDavProcessor()
        {
            // The capacity matches the six entries added below.
            SupportedMIMEDict = new Dictionary<string, string>(6);
            SupportedMIMEDict.Add(".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
            SupportedMIMEDict.Add(".doc", "application/msword");
            SupportedMIMEDict.Add(".dot", "application/msword");
            SupportedMIMEDict.Add(".dotx", "application/vnd.openxmlformats-officedocument.wordprocessingml.template");
            SupportedMIMEDict.Add(".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
            SupportedMIMEDict.Add(".xls", "application/vnd.ms-excel");
        }

        public static string GetMIMEType(string url)
        {
            // Lookup ignores case through lowercasing, e.g. REPORT.DOCX maps to the wordprocessing
            // type; a path with no extension or an unlisted one gives application/octet-stream.
            string extension = Path.GetExtension(url.ToLower());
            if (SupportedMIMEDict.ContainsKey(extension))
            {
                return SupportedMIMEDict[extension];
            }
            return "application/octet-stream";
        }

        public void ProcessRequest(HttpContext context)
        {
            // Drops anything already buffered so only the handler's output is sent.
            context.Response.Clear();
            context.Response.ClearContent();

            // A method name missing from HttpMethods makes Enum.Parse throw, which leaves this
            // method before any status is set.
            HttpMethods httpMethod = (HttpMethods)Enum.Parse(typeof(HttpMethods), context.Request.HttpMethod, true);
            int status = 405;
            DavMethodBase method = null;

            switch (httpMethod)
            {
                case HttpMethods.Get:
                    method = new DavGet();
                    break;
                case HttpMethods.Head:
                    method = new DavHead();
                    break;
                case HttpMethods.Options:
                    method = new DavOptions();
                    break;
                case HttpMethods.PropFind:
                    method = new DavPropFind();
                    break;
                case HttpMethods.Put:
                    method = new DavPut();
                    break;
            }

            if (method != null)
            {
                method.HttpContext = context;
                status = method.ProcessRequest();
            }

            // The status is set after the handler has run, and End then stops the request.
            context.Response.StatusCode = status;
            context.Response.End();
        }
    }
}
