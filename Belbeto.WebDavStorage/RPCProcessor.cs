/*
 * Answers the RPC exchange a document-editing client uses to discover the service and open files
 * under /exedav. POST requests are dispatched on substrings of the method parameter, and each
 * branch hand-builds an RPC packet in a small HTML-like format from fixed values plus ids parsed
 * from the path by WebDavHelper. GET requests get a configuration comment or a simple dialog page.
 * File content never passes through here; the parsed ids only feed the tags the client receives.
 * HandleMethod returns 200 in every case, and a request that no branch matches gets an empty body.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Web;
using System.Security.Principal;
using System.Security.AccessControl;

using Belbeto.FileStorage;
using Belbeto.Portal.ACL;
using Belbeto.Organization.Standard;


namespace Belbeto.WebDavStorage
{
    public class RPCProcessor
    {
        /// <summary>
        /// Set once by the constructor; every member reads the request and writes the response
        /// through it.
        /// </summary>
        private HttpContext httpContext;

        public RPCProcessor(HttpContext context)
        {
            this.httpContext = context;
        }

        public string RPCMethod
        {
            // Re-read on each access from the request's method value, with trailing newlines
            // removed before it is matched and echoed into every packet.
            get { return httpContext.Request["method"].TrimEnd('\n'); }
        }

        public int HandleMethod()
        {
            // Lowercased so the GET path checks below ignore case.
            string url = httpContext.Request.Path.ToLower();
            StringBuilder respon = null;
            StoreLogic logix = null;

            // POST is compared exactly, while GET below is compared ignoring case.
            if (httpContext.Request.HttpMethod == "POST")
            {
                // Every POST reply, matched or not, gets the RPC content type and a closing
                // connection.
                httpContext.Response.ContentType = "application/x-vermeer-rpc";
                httpContext.Response.AddHeader("Connection", "close");
                

                // Branches match by substring and are checked in this order, so the first method
                // name found in the parameter wins.
                if (RPCMethod.IndexOf("server version") > -1)
                {
                    #region server version

                    // A fixed reply; the version figures are constants and are not read from
                    // anywhere.
                    respon = new StringBuilder();
                    respon.Append("<html><head><title>vermeer RPC packet</title></head>\n<body>\n");
                    respon.Append("<p>method=" + this.RPCMethod + "\n");
                    respon.Append("<p>server version=\n");
                    respon.Append("<ul>\n");
                    respon.Append("<li>major ver=12\n");
                    respon.Append("<li>minor ver=0\n");
                    respon.Append("<li>phase ver=0\n");
                    respon.Append("<li>ver incr=4518\n");
                    respon.Append("</ul>\n");
                    respon.Append("<p>source control=1\n");
                    respon.Append("</body>\n</html>");

                    #endregion
                }
                else if (RPCMethod.IndexOf("url to web url") > -1)
                {
                    // The web url is always /exedav. The file url is the part of the path after
                    // /exedav/ when it parses, e.g. /exedav/$…$/a.doc gives $…$/a.doc.
                    string fileUrl = httpContext.Request["url"];
                    logix = WebDavHelper.ParseResource(fileUrl);

                    respon = new StringBuilder();
                    respon.Append("<html><head><title>vermeer RPC packet</title></head>\n<body>\n");
                    respon.Append("<p>method=" + this.RPCMethod + "\n");
                    respon.Append("<p>webUrl=/exedav\n");

                    if (logix != null)
                    {
                        respon.Append("<p>fileUrl=" + logix.LogicUrl + "\n");                        
                    }
                    else
                    {
                        // Falls back to the raw url parameter when ParseResource returns null for
                        // a path without a valid $ segment.
                        respon.Append("<p>fileUrl=" + fileUrl + "\n");                        
                    }

                    respon.Append("</body>\n</html>");
                }
                else if (RPCMethod.IndexOf("open service") > -1)
                {
                    #region open service

                    //打开服务
                    respon = new StringBuilder();
                    // Fixed service metadata: the name /exedav, a default language, locking
                    // settings and a site collection url, none of them taken from the request.
                    respon.Append("<html><head><title>vermeer RPC packet</title></head>\n<body>\n");
                    respon.Append("<p>method=" + this.RPCMethod + "\n");
                    respon.Append("<p>service=\n");
                    respon.Append("<ul>\n<li>service_name=/exedav\n<li>meta_info=\n<ul>\n");
                    respon.Append("<li>vti_defaultlanguage\n<li>SW|zh-cn\n");
                    respon.Append("<li>vti_sourcecontrolproject\n");
                    respon.Append("<li>SX|&#60;STS-based Locking&#62;\n");
                    respon.Append("<li>vti_sourcecontrolsystem\n");
                    respon.Append("<li>SX|lw\n");
                    respon.Append("<li>vti_sitecollectionurl\n");
                    respon.Append("<li>SX|/\n");
                    respon.Append("<li>vti_language\n");
                    respon.Append("<li>IR|2052\n");
                    respon.Append("</ul>\n</ul>\n");
                    respon.Append("</body>\n</html>");

                    #endregion
                }
                else if (RPCMethod.IndexOf("checkout document") > -1)
                {
                    #region checkout document

                    //检出文档（返回SharePoint元数据）
                    string docName = httpContext.Request["document_name"];
                    // Both tags are built from the resource id alone, as rt: plus the id and as
                    // the id in quotes, so they stay the same for a file across edits.
                    logix = WebDavHelper.ParseResource(docName);

                    respon = new StringBuilder();
                    respon.Append("<html><head><title>vermeer RPC packet</title></head>\n<body>\n");
                    respon.Append("<p>method=" + this.RPCMethod + "\n");
                    respon.Append("<p>meta_info=\n");
                    respon.Append("<ul>\n");
                    respon.Append("<li>vti_rtag\n");
                    respon.Append("<li>SW|rt:" + logix.ResourceId + "\n");
                    respon.Append("<li>vti_etag\n");
                    respon.Append("<li>SW|\"" + logix.ResourceId + "\"\n");
                    respon.Append("</ul>\n");
                    respon.Append("</body>\n</html>");

                    #endregion
                }
                else if (RPCMethod.IndexOf("getDocsMetaInfo") > -1)
                {
                    #region getDocsMetaInfo

                    //获取文档的Meta信息
                    string urlList = httpContext.Request["url_list"];
                    // The list arrives as [a;b]; the brackets are trimmed and the rest is split on
                    // semicolons, but only the first entry is parsed and reported. If it does not
                    // parse, the whole trimmed list becomes the document name and Guid.Empty the
                    // id.
                    urlList = urlList.Trim(new char[] { '[', ']' });
                    string[] docNames = urlList.Split(new char[] { ';' });
                    logix = WebDavHelper.ParseResource(docNames[0]);
                    if (logix == null)
                    {
                        logix = new StoreLogic();
                        logix.LogicUrl = urlList;
                        logix.ResourceId = Guid.Empty;
                    }

                    respon = new StringBuilder();
                    respon.Append("<html><head><title>vermeer RPC packet</title></head>\n<body>\n");
                    respon.Append("<p>method=" + this.RPCMethod + "\n");
                    respon.Append("<p>document_list=\n");
                    respon.Append("<ul>\n");
                    respon.Append("<ul>\n");
                    respon.Append("<li>document_name=" + logix.LogicUrl + "\n");
                    respon.Append("<li>meta_info=\n");
                    respon.Append("<ul>\n");
                    respon.Append("<li>Subject\n");
                    respon.Append("<li>SW|\n");
                    respon.Append("<li>vti_rtag\n");
                    respon.Append("<li>SW|rt:" + logix.ResourceId + "\n");
                    respon.Append("<li>vti_etag\n");
                    respon.Append("<li>SW|\"" + logix.ResourceId + "\"\n");
                    respon.Append("</ul>\n");
                    respon.Append("</ul>\n");
                    respon.Append("</ul>\n");
                    respon.Append("</body>\n</html>");

                    #endregion
                }
                else if (RPCMethod.IndexOf("get document") > -1)
                {
                    #region get document

                    //获取文档
                    string docName = httpContext.Request["document_name"];
                    // The document name is echoed as given in both the message and the listing,
                    // while the tags again come from the parsed resource id.
                    logix = WebDavHelper.ParseResource(docName);

                    respon = new StringBuilder();
                    respon.Append("<html><head><title>vermeer RPC packet</title></head>\n<body>\n");
                    respon.Append("<p>method=" + this.RPCMethod + "\n");
                    respon.Append("<p><p>message=successfully retrieved document '" + docName + "' from '" + docName+ "'\n");

                    respon.Append("<p>document=\n");
                    respon.Append("<ul>\n");
                    respon.Append("<li>document_name=" + docName + "\n");
                    respon.Append("<li>meta_info=");
                    respon.Append("<ul>\n");
                    respon.Append("<li>Subject\n");
                    respon.Append("<li>SW|\n");
                    respon.Append("<li>vti_rtag\n");
                    respon.Append("<li>SW|rt:" + logix.ResourceId + "\n");
                    respon.Append("<li>vti_etag\n");
                    respon.Append("<li>SW|\"" + logix.ResourceId + "\"\n");
                    respon.Append("</ul>\n");
                    respon.Append("</ul>\n");
                    respon.Append("</body>\n</html>");

                    #endregion
                }
            }
            else if (string.Compare(httpContext.Request.HttpMethod, "Get", true) == 0)
            {

                if (url.IndexOf("/_vti_inf") > -1)
                {
                    #region _vti_inf

                    // A fixed configuration comment listing script urls; nothing in it comes from
                    // the request.
                    respon = new StringBuilder();
                    respon.Append("<!-- FrontPage Configuration Information FPVersion=\"12.0.0.000\"\n");
                    respon.Append("FPShtmlScriptUrl=\"_vti_bin/shtml.dll/_vti_rpc\"\n");
                    respon.Append("FPAuthorScriptUrl=\"_vti_bin/_vti_aut/author.dll\"\n");
                    respon.Append("FPAdminScriptUrl=\"_vti_bin/_vti_adm/admin.dll\"\n");
                    respon.Append("TPScriptUrl=\"_vti_bin/owssvr.dll\"\n -->");

                    #endregion
                }
                else if (url.IndexOf("owssvr.dll") > -1)
                {
                    #region owssvr.dll

                    // The page is written only when dialogview is non-empty; otherwise this branch
                    // leaves the body empty.
                    string is_dialogview = httpContext.Request["dialogview"];
                    if (!string.IsNullOrEmpty(is_dialogview))
                    {
                        respon = new StringBuilder();
                        respon.Append("<html><head><title>文件存储服务器</title></head>");
                        respon.Append("<body>");
                        respon.Append("<p>文件存储服务器</p>");
                        respon.Append("</body></html>");
                    }

                    #endregion
                }
            }
            
            // Null here means no branch matched, so only the status and any headers are sent.
            if (respon != null)
            {
                httpContext.Response.Write(respon.ToString());
            }

            return 200;
        }
    }
}
