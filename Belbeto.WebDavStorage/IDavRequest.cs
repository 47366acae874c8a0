/*
 * Contract every WebDAV method handler implements, returning the HTTP status code.
 */
namespace Belbeto.WebDavStorage
{
    interface IDavRequest
    {
        int ProcessRequest();
    }
}
