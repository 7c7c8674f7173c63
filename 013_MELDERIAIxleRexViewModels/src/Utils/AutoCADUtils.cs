/*
 * Static access point for colour conversion and block preview images, forwarding to
 * implementations supplied once through Initialize.
 */
using MELDERIA.IxleRex.AutoCADInterface.Utils;

namespace MELDERIA.IxleRex.ViewModels.Utils
{
    public static class AutoCADUtils
    {
        private static IColorUtils _colorUtils;
        private static IImageUtils _imageUtils;
        
        /// <summary>
        /// Must run before the other methods; until then both fields are null and any call throws
        /// NullReferenceException.
        /// </summary>
        public static void Initialize(IColorUtils colorUtils, IImageUtils imageUtils)
        {
            _colorUtils = colorUtils;
            _imageUtils = imageUtils;
        }

        public static void ConvertIndexAciToRgb(short indexAci, out byte r, out byte g, out byte b)
        {
            _colorUtils.ConvertIndexAci(indexAci, out r, out g, out b);
        }

        public static System.Windows.Media.ImageSource GetBlockImage(long blockHandle, int width, int height)
        {
            return _imageUtils.GetBlockImage(blockHandle, width, height);
        }
    }
}
