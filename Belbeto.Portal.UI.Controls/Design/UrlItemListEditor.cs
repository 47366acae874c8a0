using System.Web.UI.Design;

namespace Belbeto.Portal.UI.Controls.Design
{
    /// <summary>
    /// Design-time editor of a control's OnClientClick: a URL opened by the control
    /// ("javascript:" values are local script calls). The property grid shows the URL picker
    /// dialog of System.Web's UrlEditor; at run time the attribute is only read by designers.
    /// </summary>
    public class UrlItemListEditor : UrlEditor
    {
    }
}
