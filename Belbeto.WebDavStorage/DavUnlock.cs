/*
 * Accepts every unlock request with 200 and does nothing else.
 */
namespace Belbeto.WebDavStorage
{
    public class DavUnlock : DavMethodBase
    {
        public override int ProcessRequest()
        {
                
            return 200;
        }
    }
}
