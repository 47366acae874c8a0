/*
 * Contract for generating version labels, with their formatting settings.
 */
namespace Belbeto.FileStorage
{
    public interface IVersionPolicy
    {
        string GenerateLabel(string fileId);
        short Level { get; set; }
        char SplitFlag { get; set; }
        short MaxDigit { get; set; }
    }
}
