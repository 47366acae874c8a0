/*
 * Answers WebDAV PROPFIND with a DAV:multistatus body that describes only the requested resource
 * itself, never its children. The path is parsed first, and if that yields nothing, 200 is
 * returned with an empty body. A request body naming one of three office-namespace properties gets
 * a canned reply; they are checked in a fixed order and the first match wins. Any other request,
 * including one with no body, gets the full property set from PropfindResource. An empty result
 * from that builder becomes 404, and any exception becomes 500.
 */
using System;
using System.Xml;
using System.IO;
using Belbeto.FileStorage;

namespace Belbeto.WebDavStorage
{
    public class DavPropFind : DavMethodBase
    {
        /// <summary>
        /// Canned multistatus for a collection, used only by the displayname probe: {0} is the
        /// href, {1} last-modified, {2} the display name (which must already be escaped), {3} the
        /// creation date and {4} the entity tag. The length is fixed at 0 and the folder flags are
        /// set.
        /// </summary>
        private const string PropFindPathFormat = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><D:multistatus xmlns:D=\"DAV:\"  xmlns:Repl=\"http://schemas.microsoft.com/repl/\">\r\n<D:response><D:href>{0}</D:href><D:propstat><D:status>HTTP/1.1 200 OK</D:status><D:prop><D:getcontenttype>application/octet-stream</D:getcontenttype><Repl:authoritative-directory>t</Repl:authoritative-directory><D:getlastmodified>{1}</D:getlastmodified><D:lockdiscovery/>\r\n<D:ishidden>0</D:ishidden><D:supportedlock><D:lockscope><D:exclusive/></D:lockscope><D:locktype><D:write/></D:locktype></D:supportedlock>\r\n<D:getetag>{4}</D:getetag><D:displayname>{2}</D:displayname><D:getcontentlanguage/><D:getcontentlength>0</D:getcontentlength><D:isFolder>t</D:isFolder><D:iscollection>1</D:iscollection><D:isreadonly>0</D:isreadonly>\r\n<D:creationdate>{3}</D:creationdate><D:resourcetype><D:collection/></D:resourcetype>\r\n</D:prop></D:propstat></D:response></D:multistatus>";        

        public override int ProcessRequest()
        {
            int status = 200;
            // The content type is set before any branch, so 404 and 500 responses also carry
            // text/xml.
            HttpContext.Response.ContentType = "text/xml";
            StoreLogic logic = WebDavHelper.ParseResource(HttpContext.Request.Path);
            if (logic != null)
            {
                try
                {
                    if (RequestXml != null)
                    {
                        XmlNamespaceManager manager = new XmlNamespaceManager(RequestXml.NameTable);
                        manager.AddNamespace("c", "urn:schemas-microsoft-com:office:office");
                        manager.AddNamespace("a", "DAV:");
                        // A // search covers the whole body, so the property is found at any depth
                        // in the prop list.
                        XmlNodeList nodes = RequestXml.SelectNodes("//c:save-view-location", manager);
                        if (nodes.Count > 0)
                        {
                            XmlElement xmlResponse = null;
                            XmlDocument xmlDoc = CreateMultistatusResponse(out xmlResponse);
                            XmlElement xmlPropstat = xmlDoc.CreateElement("D:propstat", "DAV:");
                            XmlElement xmlProp = xmlDoc.CreateElement("D:prop", "DAV:");
                            XmlElement xmlPropStatus = xmlDoc.CreateElement("D:status", "DAV:");
                            // This element is created with no namespace, so it is written without
                            // a prefix rather than in the office namespace the request used.
                            XmlElement xmlSaveViewLocation = xmlDoc.CreateElement("save-view-location");
                            xmlProp.AppendChild(xmlSaveViewLocation);
                            // The location returned is the full request URL, query string
                            // included.
                            xmlSaveViewLocation.InnerText = HttpContext.Request.Url.AbsoluteUri;
                            xmlPropStatus.InnerText = StatusOKDes;
                            xmlPropstat.AppendChild(xmlProp);
                            xmlPropstat.AppendChild(xmlPropStatus);
                            xmlResponse.AppendChild(xmlPropstat);
                            HttpContext.Response.Write(xmlDoc.InnerXml);
                            return status;
                        }
                        nodes = RequestXml.SelectNodes("//c:save-profile-form-location", manager);
                        if (nodes.Count > 0)
                        {
                            XmlElement xmlResponse = null;
                            XmlDocument xmlDoc = CreateMultistatusResponse(out xmlResponse);
                            XmlElement xmlPropstat = xmlDoc.CreateElement("D:propstat", "DAV:");
                            XmlElement xmlProp = xmlDoc.CreateElement("D:prop", "DAV:");
                            XmlElement xmlPropStatus = xmlDoc.CreateElement("D:status", "DAV:");
                            XmlElement xmlSaveViewLocation = xmlDoc.CreateElement("save-profile-form-location");
                            xmlProp.AppendChild(xmlSaveViewLocation);
                            xmlSaveViewLocation.InnerText = HttpContext.Request.Url.AbsoluteUri;
                            // Here the per-property status reports 404, while the HTTP status
                            // returned stays 200.
                            xmlPropStatus.InnerText = StatusNotFoundDes;
                            xmlPropstat.AppendChild(xmlProp);
                            xmlPropstat.AppendChild(xmlPropStatus);
                            xmlResponse.AppendChild(xmlPropstat);
                            HttpContext.Response.Write(xmlDoc.InnerXml);
                            return status;
                        }
                        // Only displayname in the office namespace bound to c triggers this
                        // branch; DAV:displayname requests fall through to the full property set.
                        nodes = RequestXml.SelectNodes("//c:displayname", manager);
                        if (nodes.Count > 0)
                        {
                            string now = string.Format("{0:R}", DateTime.UtcNow);
                            // Both dates are the same current UTC time in RFC 1123 form. The href
                            // gets a trailing slash, and the entity tag is the link id in single
                            // quotes, so a link id X gives 'X'. Escape is needed because the
                            // display name is spliced into raw XML text.
                            HttpContext.Response.Write(string.Format(PropFindPathFormat, HttpContext.Request.Url + "/", now, System.Security.SecurityElement.Escape(DavResource.DisplayName), now, "'" + logic.LinkId + "'"));
                            return status;
                        }
                    }
                    // 无请求体或标准的 propfind（allprop、prop）：返回资源的属性
                    {
                        // Requested property names are ignored, and a null result means no file
                        // entity was found for the resource.
                        string strResponse = PropfindResource(logic);
                        if (string.IsNullOrEmpty(strResponse))
                        {
                            status = 404;
                        }
                        else {
                            HttpContext.Response.Write(strResponse);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception, for example from reading Value on a file date that has none,
                    // ends as status 500.
                    status = 500;
                }
            }

            return status;
        }

        /// <summary>
        /// 计算指定的DAV响应
        /// </summary>
        /// <returns>DAV响应的XML</returns>
        private string PropfindResource(StoreLogic logic)
        {
            FileStorageFactory storeFactory = new FileStorageFactory();
            // The only caller passes a non-null logic. This fallback gives a random link id so
            // that entity tags and repl ids still have a value.
            if (logic == null)
            {
                logic = new StoreLogic();
                logic.LinkId = Guid.NewGuid();

            }
            #region Response

            XmlElement xmlResponse = null;
            XmlDocument xmlDoc = null;

            xmlDoc = CreateMultistatusResponse(out xmlResponse);

            XmlElement xmlPropstat = xmlDoc.CreateElement("D:propstat", "DAV:");
            XmlElement xmlProp = xmlDoc.CreateElement("D:prop", "DAV:");
            XmlElement xmlPropStatus = xmlDoc.CreateElement("D:status", "DAV:");


            //以下三个属性在获取libre打开的文件的时候需要指定<Z:Win32FileAttributes>00000020</Z:Win32FileAttributes>
            //表示不再使用原来的锁机制
            //在OR2010中，若没有包含这三个属性，打开文件出错提示，访问被拒绝

            xmlDoc.DocumentElement.SetAttribute("xmlns:Repl", "http://schemas.microsoft.com/repl/");
            xmlDoc.DocumentElement.SetAttribute("xmlns:Office", "urn:schemas-microsoft-com:office:office");
            // Declaring Z on the root lets the Z: elements below serialize without their own
            // namespace declarations.
            xmlDoc.DocumentElement.SetAttribute("xmlns:Z", "urn:schemas-microsoft-com:");

            xmlPropStatus.InnerText = StatusOKDes;

            // Every property goes into this single propstat, so the body has one response and one
            // status covering all properties.
            xmlResponse.AppendChild(xmlPropstat);
            xmlPropstat.AppendChild(xmlProp);
            xmlPropstat.AppendChild(xmlPropStatus);

            XmlElement xmlMember = xmlDoc.CreateElement("D:displayname", "DAV:");
            // InnerText escapes markup characters on output, so unlike the canned template no
            // manual escaping is needed here.
            xmlMember.InnerText = DavResource.DisplayName;
            xmlProp.AppendChild(xmlMember);

            xmlMember = xmlDoc.CreateElement("D:lockdiscovery", "DAV:");

            xmlProp.AppendChild(xmlMember);

            XmlElement supportedlock = xmlDoc.CreateElement("D:supportedlock", "DAV:");
            xmlProp.AppendChild(supportedlock);
            // Only plain resources advertise an exclusive write lock entry; collections get an
            // empty supportedlock.
            if (DavResource.DavType == ResourceType.Resource)
            {
                XmlElement lockentry = xmlDoc.CreateElement("D:lockentry", "DAV:");
                supportedlock.AppendChild(lockentry);
                XmlElement lockscope = xmlDoc.CreateElement("D:lockscope", "DAV:");
                lockentry.AppendChild(lockscope);

                XmlElement exclusive = xmlDoc.CreateElement("D:exclusive", "DAV:");
                lockscope.AppendChild(exclusive);

                XmlElement locktype = xmlDoc.CreateElement("D:locktype", "DAV:");
                lockentry.AppendChild(locktype);
                XmlElement write = xmlDoc.CreateElement("D:write", "DAV:");
                locktype.AppendChild(write);
            }
            FileEntity fe = null;
            if (DavResource.DavType == ResourceType.Resource)
            {
                // For a temporary resource whose file exists, an entity is made from the file
                // size, with both dates set to the current UTC time, so its times change on every
                // request. Otherwise the stored profile is used.
                if (logic.IsTemp && File.Exists(storeFactory.GetTempFileName(logic.ResourceId)))
                {
                    string tempFileName = storeFactory.GetTempFileName(logic.ResourceId);
                    FileInfo fi = new FileInfo(tempFileName);
                    fe = new FileEntity();
                    DateTime now = DateTime.UtcNow;
                    fe.CreateDate = now;
                    fe.LastModifyDate = now;
                    fe.FileSize = fi.Length;
                }
                else
                {
                    fe = storeFactory.CreateInstance().GetProfile(logic.ResourceId);
                }
                // A missing entity makes the method return null, which the caller turns into 404.
                // For collections fe stays null, and every later use of it sits under a Resource
                // check.
                if (fe == null)
                {                   
                    return null;
                }
            }
            
            xmlMember = xmlDoc.CreateElement("D:getcontenttype", "DAV:");

            // Only files take their type from the request path; collections report a generic
            // binary type.
            if (DavResource.DavType == ResourceType.Resource)
            {
                //根据文件扩展名获取MIME类型
                xmlMember.InnerText = WebDavProcessor.GetMIMEType(HttpContext.Request.Path);
            }
            else
            {
                xmlMember.InnerText = "application/octet-stream";
            }

            xmlProp.AppendChild(xmlMember);

            // iscollection uses 0 and 1, while isFolder below uses t.
            xmlMember = xmlDoc.CreateElement("D:iscollection", "DAV:");
            if (DavResource.DavType == ResourceType.Resource)
            {
                xmlMember.InnerText = "0";
            }
            else
            {
                xmlMember.InnerText = "1";
            }
            xmlProp.AppendChild(xmlMember);

            xmlMember = xmlDoc.CreateElement("D:isreadonly", "DAV:");
            xmlMember.InnerText = "0";
            xmlProp.AppendChild(xmlMember);

            xmlMember = xmlDoc.CreateElement("D:creationdate", "DAV:");
            if (DavResource.DavType == ResourceType.Resource)
            {
                // Value throws if the entity has no date, which ends as 500 in the caller;
                // collections use the current time instead.
                xmlMember.InnerText = string.Format("{0:R}", fe.CreateDate.Value.ToUniversalTime());
            }
            else
            {
                xmlMember.InnerText = string.Format("{0:R}", DateTime.UtcNow);
            }
            xmlProp.AppendChild(xmlMember);

            xmlMember = xmlDoc.CreateElement("D:getlastmodified", "DAV:");

            //优先使用更改时间，创建时间数据库会做特殊处理
            if (DavResource.DavType == ResourceType.Resource)
            {
                xmlMember.InnerText = string.Format("{0:R}", fe.LastModifyDate.Value.ToUniversalTime());
            }
            else
            {
                xmlMember.InnerText = string.Format("{0:R}", DateTime.UtcNow);
            }
            xmlProp.AppendChild(xmlMember);

            // Response Content-Length
            xmlMember = xmlDoc.CreateElement("D:getcontentlength", "DAV:");
            if (DavResource.DavType == ResourceType.Resource)
            {
                // Collections report length 0, and files report the entity's size in bytes, so a
                // 2048-byte file gives 2048.
                xmlMember.InnerText = Convert.ToString(fe.FileSize);
            }
            else
            {
                xmlMember.InnerText = "0";
            }
            xmlProp.AppendChild(xmlMember);

            // ETag
            // Use the resource or link id as the ETag (enclosed in single quotes)
            xmlMember = xmlDoc.CreateElement("D:getetag", "DAV:");
            if (DavResource.DavType == ResourceType.Resource)
            {
                // Files use the resource id and collections the link id, wrapped in single quotes,
                // so a resource id 7 gives '7'.
                xmlMember.InnerText = "'" + logic.ResourceId + "'";
            }
            else
            {
                xmlMember.InnerText = "'" + logic.LinkId + "'";
            }
            xmlProp.AppendChild(xmlMember);

            //控制特殊
            if (DavResource.DavType == ResourceType.Resource)
            {
                //<Z:Win32LastModifiedTime>Tue, 01 Apr 2014 18:17:08 GMT
                xmlMember = xmlDoc.CreateElement("Z:Win32LastModifiedTime", "urn:schemas-microsoft-com:");               
                // These Win32 times reuse the entity dates, converted to UTC and formatted as RFC
                // 1123.
                xmlMember.InnerText = string.Format("{0:R}", fe.LastModifyDate.Value.ToUniversalTime());
                xmlProp.AppendChild(xmlMember);
                
                xmlMember = xmlDoc.CreateElement("Z:Win32CreationTime", "urn:schemas-microsoft-com:");              
                xmlMember.InnerText = string.Format("{0:R}", fe.CreateDate.Value.ToUniversalTime());
                xmlProp.AppendChild(xmlMember);

                xmlMember = xmlDoc.CreateElement("Z:Win32LastAccessTime", "urn:schemas-microsoft-com:");               
                // Last access is reported as equal to last modified, and no separate access time
                // is read.
                xmlMember.InnerText = string.Format("{0:R}", fe.LastModifyDate.Value.ToUniversalTime());
                xmlProp.AppendChild(xmlMember);
            }
            else
            { 
                //isFolder在WPS,OR上使用(此节点Office不识别)
                xmlMember = xmlDoc.CreateElement("D:isFolder", "DAV:");
                xmlMember.InnerText = "t";
                xmlProp.AppendChild(xmlMember);

                //authoritative-directory同步软件识别(此节点WPS,OR不识别)
                xmlMember = xmlDoc.CreateElement("Repl:authoritative-directory", "http://schemas.microsoft.com/repl/");
                xmlMember.InnerText = "t";
                xmlProp.AppendChild(xmlMember);

                // Only collections get a resourcetype element, holding D:collection; files carry
                // no resourcetype at all.
                xmlMember = xmlDoc.CreateElement("D:resourcetype", "DAV:");
                xmlProp.AppendChild(xmlMember);

                XmlElement collection = xmlDoc.CreateElement("D:collection", "DAV:");
                xmlMember.AppendChild(collection);
            }

            // 以下两个属性使buzillar同步软件出现重传的情况

            xmlMember = xmlDoc.CreateElement("Repl:repl-uid", "http://schemas.microsoft.com/repl/");
            if (DavResource.DavType == ResourceType.Resource)
            {
                // Both repl properties share one id with different prefixes, so id X gives rid:X
                // and rt:X.
                xmlMember.InnerText = "rid:" + logic.ResourceId.ToString();
            }
            else
            {
                xmlMember.InnerText = "rid:" + logic.LinkId.ToString();
            }
            xmlProp.AppendChild(xmlMember);

            xmlMember = xmlDoc.CreateElement("Repl:resourcetag", "http://schemas.microsoft.com/repl/");
            if (DavResource.DavType == ResourceType.Resource)
            {
                xmlMember.InnerText = "rt:" + logic.ResourceId.ToString();
            }
            else
            {
                xmlMember.InnerText = "rt:" + logic.LinkId.ToString();
            }
            xmlProp.AppendChild(xmlMember);

            #endregion

            // InnerXml returns the whole document, including its XML declaration, as one string.
            return xmlDoc.InnerXml;
        }
    }
}
