/*
 * Base type shared by the WebDAV method handlers. The handlers read HttpContext, DavResource and
 * RequestXml, so these must be set before ProcessRequest runs, and ProcessRequest returns the HTTP
 * status. The status strings fill per-property D:status elements in multistatus bodies.
 * CreateMultistatusResponse gives each handler a document whose D:multistatus root already holds
 * one empty D:response.
 */
using System.Xml;
using System.Web;
using System.Net.Mime;

namespace Belbeto.WebDavStorage
{
    #region WebDAV Base Classes
    public abstract class DavMethodBase : IDavRequest 
    {
        public const int StatusOKCode = 200;
        public const string StatusOKDes = "HTTP/1.1 200 OK";

        public const int StatusUnauthCode = 401;
        public const string StatusUnauthDes = "HTTP/1.1 401 Unauthorized";

        public const int StatusNotFoundCode = 404;
        public const string StatusNotFoundDes = "HTTP/1.1 404 Not Found";

        public virtual DavResourceBase DavResource
        {
            get;
            set;
        }

        public virtual HttpContext HttpContext
        {
            get;
            set;
        }

        public virtual XmlDocument RequestXml
        {
            set;
            get;
        }

        public abstract int ProcessRequest();


        public static XmlDocument CreateMultistatusResponse(out XmlElement intoNode)
        {
            //根据给定的文本创建XmlDocument对象
            const string PropFindPathFormat = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:multistatus xmlns:D=\"DAV:\"  xmlns:Repl=\"http://schemas.microsoft.com/repl/\"></D:multistatus>";

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(PropFindPathFormat);
            XmlNamespaceManager ns = new XmlNamespaceManager(xmlDoc.NameTable);
            ns.AddNamespace("D", "DAV:");

            //添加response节点
            XmlElement xmlResponse = xmlDoc.CreateElement("D:response", "DAV:");
            xmlDoc.DocumentElement.AppendChild(xmlResponse);
            intoNode = xmlResponse;

            return xmlDoc;
        }
    }

    public enum DepthType
    {
        ResourceOnly,
        ResourceChildren,
        Infinity
    }

	#endregion
}
