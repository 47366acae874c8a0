/*
 * Shared base for the WebDAV method handlers. A caller creates a handler, assigns HttpContext
 * first, then calls ProcessRequest and sets the returned number as the HTTP status. The protected
 * members all read that context: RequestDepth parses the Depth header, RequestXml parses the body
 * and caches it, DavResource classifies the path as file or folder and caches that, and
 * CreateMultistatusResponse builds the reply skeleton. Because of these caches, one instance
 * serves a single request.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Web;
using System.Security.Principal;
using System.Security.AccessControl;
using Belbeto.FileStorage;
using Belbeto.Portal.ACL;
using Belbeto.Organization.Standard;

namespace Belbeto.WebDavStorage
{
    public abstract class DavMethodBase : IDavRequest
    {
        protected const string StatusOKDes = "HTTP/1.1 200 OK";
        protected const string StatusNotFoundDes = "HTTP/1.1 404 Not Found";

        private HttpContext _httpContext;
        private XmlDocument _requestXml;
        private DavResourceBase _davResource;

        public abstract int ProcessRequest();

        public HttpContext HttpContext
        {
            get { return _httpContext; }
            set
            {
                // Every member below reads this context, so it must be assigned before anything
                // else; each assignment also appends the header to that response.
                _httpContext = value;
                _httpContext.Response.AppendHeader("ZS-Author-Via", "DAV");
            }
        }

        protected DepthType RequestDepth
        {
            get
            {
                // A missing header (Enum.Parse throws ArgumentNullException, which is an
                // ArgumentException) or an unknown value leaves the default Infinity; matching
                // ignores case.
                DepthType depth = DepthType.Infinity;
                try
                {
                    depth = (DepthType)Enum.Parse(typeof(DepthType), HttpContext.Request.Headers["Depth"], true);
                }
                catch (ArgumentException)
                {
                    //由解析Depth引起
                }
                return depth;
            }
        }

        protected XmlDocument CreateMultistatusResponse(out XmlElement responseEle)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration newChild = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(newChild);
            // Builds a D:multistatus root holding one D:response whose D:href is the full request
            // URL; that response element is handed out through responseEle so callers append their
            // D:propstat children to it.
            XmlElement root = doc.CreateElement("D", "multistatus", "DAV:");
            doc.AppendChild(root);
            XmlElement newEle = doc.CreateElement("D:response", "DAV:");
            root.AppendChild(newEle);
            XmlElement hrefEle = doc.CreateElement("D:href", "DAV:");
            hrefEle.InnerText = HttpContext.Request.Url.AbsoluteUri;
            newEle.AppendChild(hrefEle);
            responseEle = newEle;
            return doc;
        }

        protected XmlDocument RequestXml
        {
            get
            {
                if (HttpContext == null)
                    throw new ArgumentNullException("HttpContext is null");

                // An empty body yields null, so callers must check for it. External resources are
                // not resolved. Disposing the reader also closes the request stream, so the cached
                // document is the only way to read the body again.
                if (_requestXml == null && HttpContext.Request.InputStream.Length > 0)
                {
                    _requestXml = new XmlDocument();
                    _requestXml.XmlResolver = null;
                    using (StreamReader sr = new StreamReader(HttpContext.Request.InputStream))
                    {
                        _requestXml.LoadXml(sr.ReadToEnd());
                    }
                }
                return _requestXml;
            }
        }

        protected DavResourceBase DavResource
        {
            get
            {
                if (_davResource == null)
                {
                    // A file is assumed when a dot follows the last slash: /exedav/$x$/a.docx
                    // gives DavFile "a.docx". Otherwise the path is a folder: /exedav/dir gives
                    // "dir", while /exedav/dir/ splits with an empty last item, so items[Length-2]
                    // gives "dir".
                    int pos = HttpContext.Request.Path.LastIndexOf('/');
                    if (HttpContext.Request.Path.LastIndexOf('.') > pos)
                    {
                        _davResource = new DavFile();
                        _davResource.IsHidden = "0";
                        _davResource.DisplayName = HttpContext.Request.Path.Substring(pos + 1);
                    }
                    else
                    {
                        _davResource = new DavFolder();
                        _davResource.IsHidden = "0";
                        if (pos != HttpContext.Request.Path.Length - 1)
                        {
                            _davResource.DisplayName = HttpContext.Request.Path.Substring(pos + 1);
                        }
                        else
                        {
                            string[] items = HttpContext.Request.Path.Split(new char[] { '/' });
                            _davResource.DisplayName = items[items.Length - 2];
                        }
                    }
                }
                return _davResource;
            }
        }
    }
}
