/*
 * Loads bitmaps from a URL or a file path by reading all bytes into memory and decoding them into
 * a frozen BitmapImage.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Utils
{
    public class ImageHelper : IImageHelper
    {
        private readonly WebClient _webClient;

        public ImageHelper(WebClient webClient) {
            _webClient = webClient;
        }

        public async Task<BitmapImage> LoadImageFromWeb(string url)
        {
            using (var ms = new MemoryStream(await _webClient.DownloadDataTaskAsync(url)))
            {
                var bitmap = new BitmapImage();

                bitmap.BeginInit();
                // OnLoad makes EndInit decode the whole stream at once, so the MemoryStream can be
                // disposed at the end of the using block while the image stays usable.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = ms;
                bitmap.EndInit();

                // A frozen bitmap is read-only and can be used from threads other than the one
                // that created it, such as the UI thread after the await.
                if (bitmap.CanFreeze)
                {
                    bitmap.Freeze();
                }

                return bitmap;
            }
        }
        
        public BitmapImage LoadImageFromFile(string filePath)
        {
            // The file is closed once ReadAllBytes returns, so the bitmap holds no file handle.
            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(filePath)))
            {
                var bitmap = new BitmapImage();

                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = ms;
                bitmap.EndInit();

                if (bitmap.CanFreeze)
                {
                    bitmap.Freeze();
                }
                
                return bitmap;
            }
        }

    }
}
