using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public static class ImageExtensions
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Turns a GDI bitmap handle into an image and releases the handle; a null handle gives null.
        /// </summary>
        public static ImageSource CreateBitmapImageFromPointer(this IntPtr bitmapHandle)
        {
            if (bitmapHandle == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(bitmapHandle, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(bitmapHandle);
            }
        }
    }
}
