/*
 * Read-only image file path, width and height, plus a FileNotFound flag.
 */
namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IPdfImage
    {
        bool FileNotFound { get; }

        string FilePath { get; }

        double Height { get; }

        double Width { get; }
    }
}
