/*
 * Contract exposing a single settable flag that marks a field as dynamic.
 */
namespace Belbeto.Portal.UI.Controls
{
    public interface ILightField
    {
        bool IsDynamicField { get; set; }
    }
}
