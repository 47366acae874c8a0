/*
 * Declares the icon, link and public flag that a web part exposes.
 */
namespace Belbeto.Portal.General
{
    public interface IWebPart
    {
        string Icon { get; set; }
        string Url { get; set; }
        int IsPublic { get; set; }
    }
}
