/*
 * Fixed numeric values identifying the backends that can hold file content.
 */
using Belbeto.Configuration;

namespace Belbeto.FileStorage
{
    public enum StorageType
    {
        Disk = 0,
        Sql = 1,
        Documentum = 2,
        SharePoint = 3,
        PW = 4,
        UNIS = 5,
        Hadoop = 6
    }
}
