using Belbeto.Portal.ACL;
using Belbeto.Portal.Resource;

namespace Belbeto.WebDavStorage
{
    public enum ResourceType
    {
        Collection,
        Resource
    }
}
