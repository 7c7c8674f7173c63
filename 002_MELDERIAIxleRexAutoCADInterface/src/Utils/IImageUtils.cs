/*
 * Declares image services for drawing blocks, document thumbnails and hatch patterns; one block
 * overload takes only a handle, the other a database and an optional dark background.
 */
using System.Windows.Media;

namespace MELDERIA.IxleRex.AutoCADInterface.Utils
{
    public interface IImageUtils
    {
        ImageSource GetBlockImage(long blockHandle, int width, int height);

        ImageSource GetBlockImage(Documents.IDatabase database, long blockHandle, int width, int height, bool darkBackground = false);

        ImageSource GetDocumentThumbnail(string filePath);

        bool SaveHatchImage(string saveFilePath, string patternName, double width, double height);
    }
}
