
/*
 * Members a WebDAV resource exposes: collection and hidden flags as strings, a display name and a
 * ResourceType.
 */
namespace Belbeto.WebDavStorage
{
    public interface DavResourceBase
    {
        string IsCollection { get; }

        string IsHidden
        {
            get;
            set;
        }

        string DisplayName
        {
            get;
            set;
        }

        ResourceType DavType { get; }
    }
}
