/*
 * Intercepts requests at the start of the pipeline and serves WebDAV itself. Any path containing
 * /_vti_ is refused with 403; other paths are handled only when they contain /exedav or are the
 * root. The HTTP method, compared ignoring case, selects one DavMethodBase handler, and the number
 * that handler returns becomes the status. CompleteRequest then skips the rest of the pipeline, so
 * no page handler runs for these paths.
 */
using System;
using System.Web;
using System.Security.Principal;
using System.Security.AccessControl;

using Belbeto.FileStorage;
using Belbeto.Portal.ACL;
using Belbeto.Organization.Standard;

namespace Belbeto.WebDavStorage
{
    public class WebDavModule : IHttpModule
    {
        #region IHttpModule 成员

        public void Dispose()
        {
        }

        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(context_BeginRequest);
        }

        void context_BeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            int status = 200;
            
            // Lowercased first, so /ExeDav and /_VTI_ match the checks below as well.
            string url = app.Context.Request.Path.ToLower();

            // Checked before the /exedav test, so the refusal applies to every path, including the
            // /_vti_inf path that RPCProcessor's GET branch looks for.
            if (url.IndexOf("/_vti_") > -1)
            {
                app.Response.StatusCode = 403;
                app.CompleteRequest();
                return;
            }

            if (url.IndexOf("/exedav") == -1 && url != "/") return;

            if (string.Compare(app.Context.Request.HttpMethod, "PropFind", true) == 0)
            {
                DavPropFind propfind = new DavPropFind();
                // Each handler gets the context before ProcessRequest, because its base members
                // read the request through it.
                propfind.HttpContext = app.Context;
                status = propfind.ProcessRequest();
            }
            else if (string.Compare(app.Context.Request.HttpMethod, "Lock", true) == 0)
            {
                DavLock lk = new DavLock();
                lk.HttpContext = app.Context;
                status = lk.ProcessRequest();
            }
            else if (string.Compare(app.Context.Request.HttpMethod, "Unlock", true) == 0)
            {
                DavUnlock unlk = new DavUnlock();
                unlk.HttpContext = app.Context;
                status = unlk.ProcessRequest();
            }
            else if (string.Compare(app.Context.Request.HttpMethod, "Get", true) == 0)
            {
                DavGet get = new DavGet();
                get.HttpContext = app.Context;
                status = get.ProcessRequest();
            }
            else if (string.Compare(app.Context.Request.HttpMethod, "Put", true) == 0)
            {
                DavPut put = new DavPut();
                put.HttpContext = app.Context;
                status = put.ProcessRequest();
            }
            else if (string.Compare(app.Context.Request.HttpMethod, "PropPatch", true) == 0)
            {
                DavPropPatch ppatch = new DavPropPatch();
                ppatch.HttpContext = app.Context;
                status = ppatch.ProcessRequest();
            }
            else if (string.Compare(app.Context.Request.HttpMethod, "Head", true) == 0)
            {
                DavHead head = new DavHead();
                head.HttpContext = app.Context;
                status = head.ProcessRequest();
            }
            else if (string.Compare(app.Context.Request.HttpMethod, "Options", true) == 0)
            {
                DavOptions options = new DavOptions();
                options.HttpContext = app.Context;
                status = options.ProcessRequest();
            }
            else
            {
                // Methods without a handler here, such as DELETE or MKCOL, end with 501.
                status = 501;
            }
            

            // Mono's TransmitFile (GET) sends the headers at once; the status may then not be set again.
            if (app.Response.StatusCode != status) app.Response.StatusCode = status;
            // Runs for every handled path, including 501, so the request never reaches a page
            // handler.
            app.CompleteRequest();
        }
        #endregion
    }
}
