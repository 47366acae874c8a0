/*
 * Answers a PROPPATCH request by reporting every property in the body's set/prop list as accepted
 * with 200 OK inside a 207 multistatus reply. Nothing is stored, so the client sees each change
 * succeed.
 */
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
    public class DavPropPatch : DavMethodBase
    {
        public override int ProcessRequest()
        {
            // The status stays 207 when the body is empty, and then nothing is written; any
            // exception while parsing or building the reply turns it into 500.
            int status = 207;
            HttpContext.Response.ContentType = "text/xml";
            try
            {
                if (RequestXml != null)
                {
                    XmlNamespaceManager nsMgr = new XmlNamespaceManager(RequestXml.NameTable);
                    nsMgr.AddNamespace("D", "DAV:");
                    nsMgr.AddNamespace("Z", "urn:schemas-microsoft-com:");

                    XmlNode setNode = RequestXml.SelectSingleNode("//D:set/D:prop", nsMgr);
                    XmlElement respEle;
                    XmlDocument xdoc = CreateMultistatusResponse(out respEle);
                    XmlElement propStatEle, propEle, statusEle, descEle;
                    // Without a set/prop node the reply holds only the href.
                    if (setNode != null)
                    foreach (XmlNode node in setNode.ChildNodes)
                    {
                        propStatEle = xdoc.CreateElement("D:propstat", "DAV:");
                        propEle = xdoc.CreateElement("D:prop", "DAV:");
                        statusEle = xdoc.CreateElement("D:status", "DAV:");
                        // Only the property's prefix, name and namespace are copied; its value is
                        // dropped.
                        descEle = xdoc.CreateElement(node.Prefix, node.LocalName, node.NamespaceURI);
                        propEle.AppendChild(descEle);
                        statusEle.InnerText = StatusOKDes;

                        propStatEle.AppendChild(propEle);
                        propStatEle.AppendChild(statusEle);
                        respEle.AppendChild(propStatEle);
                    }

                    HttpContext.Response.Write(xdoc.InnerXml);
                }
            }
            catch
            {
                status = 500;
            }
            return status;
        }
    }
}
