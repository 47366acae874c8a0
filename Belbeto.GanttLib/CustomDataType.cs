/*
 * Value kinds a custom field can hold: text, number, date-time, resource.
 */
namespace Belbeto.GanttLib
{
    public enum CustomDataType
    {
        Text,
        Numeric,
        DateTime,
        Resource
    }
}
