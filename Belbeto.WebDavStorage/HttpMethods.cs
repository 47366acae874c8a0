/*
 * Flags enum of HTTP and WebDAV verbs, each a distinct bit so that sets combine: Get | Head is 6.
 */
using System;
using System.Web;
using Belbeto.Portal.ACL;

namespace Belbeto.WebDavStorage
{
    [Flags]
    public enum HttpMethods
    {
        Options = 1,
        Get = 2,
        Head = 4,
        Delete = 8,
        Put = 16,
        Copy = 32,
        Move = 64,
        MKCol = 128,
        PropFind = 256,
        PropPatch = 512,
        Lock = 1024,
        Unlock = 2048
    }
}
