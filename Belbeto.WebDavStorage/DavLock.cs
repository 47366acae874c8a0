/*
 * Answers a WebDAV LOCK by making up an exclusive write lock and describing it in a
 * DAV:prop/lockdiscovery body. A fresh token is made on every call and goes to both the Lock-Token
 * header and the body. The method records nothing, so nothing here ties later requests to that
 * token. Denied resources get 403 before any header is set.
 */
using System;
using System.Xml;
using System.IO;
using Belbeto.Portal.ACL;

namespace Belbeto.WebDavStorage
{
    public class DavLock : DavMethodBase
    {
        public override int ProcessRequest()
        {
            // Without a request body nothing is written, and 200 is still returned.
            if (RequestXml != null)
            {
                StoreLogic logic = WebDavHelper.ParseResource(HttpContext.Request.Path);

                if (logic.Access == AccessLevel.Deny)
                {
                    return 403;
                }

                HttpContext.Response.ContentType = "text/xml";

                // The token is opaquelocktoken: followed by an upper-case GUID, and the header
                // form wraps it in angle brackets.
                string lockToken = "opaquelocktoken:{0}";
                lockToken = string.Format(lockToken, Guid.NewGuid().ToString().ToUpper());
                HttpContext.Response.AppendHeader("Lock-Token", "<" + lockToken + ">");

                // 获得锁住者的用户名
                XmlNamespaceManager manager = new XmlNamespaceManager(RequestXml.NameTable);
                manager.AddNamespace("d", "DAV:");
                string owner = null;
                // The owner is the text of the first DAV:owner element anywhere in the body, so
                // nested markup such as an href is flattened to its text; with no owner the
                // element stays empty.
                XmlNode node = RequestXml.SelectSingleNode("//d:owner", manager);
                if (node != null)
                {
                    owner = node.InnerText;
                }

                XmlDocument xmlDoc = new XmlDocument();
                // The prefix a is bound to DAV: here, and the later CreateElement calls use it by
                // naming a:... with the same namespace.
                XmlElement xmlProp = xmlDoc.CreateElement("a", "prop", "DAV:");
                xmlDoc.AppendChild(xmlProp);
                XmlElement xmlDisc = xmlDoc.CreateElement("a:lockdiscovery", "DAV:");
                xmlProp.AppendChild(xmlDisc);

                XmlElement xmlLock = xmlDoc.CreateElement("a:activelock", "DAV:");
                xmlDisc.AppendChild(xmlLock);

                //attributes
                XmlElement xmlType = xmlDoc.CreateElement("a:locktype", "DAV:");
                XmlElement xmlWrite = xmlDoc.CreateElement("a:write", "DAV:");
                xmlType.AppendChild(xmlWrite);

                XmlElement xmlScope = xmlDoc.CreateElement("a:lockscope", "DAV:");
                XmlElement xmlExclusive = xmlDoc.CreateElement("a:exclusive", "DAV:");
                xmlScope.AppendChild(xmlExclusive);

                XmlElement xmlOwner = xmlDoc.CreateElement("a:owner", "DAV:");
                xmlOwner.InnerText = owner;

                XmlElement xmlToken = xmlDoc.CreateElement("a:locktoken", "DAV:");
                XmlElement xmlHref = xmlDoc.CreateElement("a:href", "DAV:");
                xmlHref.InnerText = lockToken;
                xmlToken.AppendChild(xmlHref);

                XmlElement xmlDepth = xmlDoc.CreateElement("a:depth", "DAV:");
                // Depth and timeout are fixed at depth 0 and 180 seconds, whatever the request
                // asked for.
                xmlDepth.InnerText = "0";

                XmlElement xmlTimeout = xmlDoc.CreateElement("a:timeout", "DAV:");
                xmlTimeout.InnerText = "Second-180";

                xmlLock.AppendChild(xmlType);
                xmlLock.AppendChild(xmlScope);
                xmlLock.AppendChild(xmlOwner);
                xmlLock.AppendChild(xmlToken);
                xmlLock.AppendChild(xmlDepth);
                xmlLock.AppendChild(xmlTimeout);

                xmlDoc.AppendChild(xmlProp);

                HttpContext.Response.Write(xmlDoc.InnerXml);
            }

            return 200;

        }
    }
}
