/*
 * Permission levels for project operations, and per-field access levels from None to Update.
 */
namespace Belbeto.GanttLib
{
    public enum AccessLevel
    {
        Read,
        Update,
        Create,
        Delete
    }

    public enum FieldAccessLevel
    {
        None,
        Read,
        Update
    }
}
