/*
 * Tells folder-like collections apart from single-file resources when building WebDAV property
 * responses.
 */
using Belbeto.Portal.ACL;

namespace Belbeto.WebDavStorage
{
    public enum ResourceType
    {
        Collection,
        Resource
    }
}
