/*
 * ASP.NET handler that passes each request to a new WebDavProcessor; IsReusable false keeps the
 * runtime from reusing handler instances.
 */
using System.Web;

namespace Belbeto.WebDavStorage
{
    public class WebDavHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            WebDavProcessor processor = new WebDavProcessor();
            processor.ProcessRequest(context);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
