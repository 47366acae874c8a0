/*
 * Modification states for edited items, and an interface that exposes a settable state.
 */
namespace Belbeto.GanttLib
{
    public enum ContractModifyStatus
    {
        Unchanged,
        Created,
        Updated,
        Deleted
    }

    public interface IEditable
    {
        ContractModifyStatus Status { get; set; }
    }
}
