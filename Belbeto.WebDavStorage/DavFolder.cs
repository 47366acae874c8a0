/*
 * Describes a WebDAV collection, the counterpart of DavFile, reporting "1" as its collection flag
 * and ResourceType.Collection as its type. DavMethodBase.DavResource creates one for any request
 * path whose last segment has no dot.
 */
using System.Web;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Xml.Serialization;
using Belbeto.FileStorage;
using Belbeto.Portal.ACL;
using Belbeto.Organization.Standard;
using System.Xml.Schema;

namespace Belbeto.WebDavStorage
{
    public class DavFolder : DavResourceBase
    {
        public string IsCollection
        {
            get
            {
                return "1";
            }
        }

        public string IsHidden
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public ResourceType DavType
        {
            get
            {
                return ResourceType.Collection;
            }
        }
    }
}
