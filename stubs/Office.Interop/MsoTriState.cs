// Stand-in for Microsoft.Office.Core.MsoTriState (office.dll, not served by any registry).
namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office's three-state boolean.
    /// </summary>
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0
    }
}
