using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Loads bitmap images from disk or from the web.
    /// </summary>
    public interface IImageHelper
    {
        /// <summary>
        /// Intended to be used with TFS-images loaded as resource.
        /// The use of this will load an image from a locally stored file.
        /// </summary>
        BitmapImage LoadImageFromFile(string filePath);

        /// <summary>
        /// Intended to be used with TFS-images loaded from web.
        /// The use of this will load an image from a webpage and to be used once every resource userControl and img-src are set to webaddresses.
        /// </summary>
        Task<BitmapImage> LoadImageFromWeb(string url);
    }
}
