/*
 * Resource type enumeration for contracts; Labor is its only value.
 */
namespace Belbeto.GanttLib
{
    public enum ContractResourceType
    {
        Labor
    }
}
