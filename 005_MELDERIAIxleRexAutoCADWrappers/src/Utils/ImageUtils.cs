/*
 * Produces WPF images from AutoCAD content: block previews, thumbnails stored inside DWG files,
 * and PNG files of hatch-pattern blocks. Block previews and hatch images both go through AutoCAD's
 * block image renderer and the CreateBitmapImageFromPointer extension. Thumbnails are instead
 * converted from a GDI bitmap, whose handle must be freed explicitly.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Internal;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public class ImageUtils : IImageUtils
    {
        private readonly IDocumentManager _documentManager;

        /// <summary>
        /// Frees GDI bitmap handles. Each HBITMAP returned by Bitmap.GetHbitmap is a new GDI object
        /// that the caller must release.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        public ImageUtils(IDocumentManager documentManager)
        {
            _documentManager = documentManager;
        }

        /// <summary>
        /// Uses the active document's database, and returns null when there is no active document
        /// or it is not loaded.
        /// </summary>
        public ImageSource GetBlockImage(long blockHandle, int width, int height)
        {
            if (_documentManager.ActiveDocument?.IsLoaded ?? false)
            {
                var database = _documentManager.ActiveDocument.Database;

                return GetBlockImage(database, blockHandle, width, height);
            }

            return null;
        }

        /// <summary>
        /// The background is black when darkBackground is set and white otherwise; the handle is
        /// converted to an ObjectId of the given database before rendering.
        /// </summary>
        public ImageSource GetBlockImage(IDatabase database, long blockHandle, int width, int height, bool darkBackground = false)
        {
            var backgroundColor = darkBackground ? Color.FromRgb(0, 0, 0) : Color.FromRgb(255, 255, 255);
            var blockImage = Autodesk.AutoCAD.Internal.Utils.GetBlockImage((ObjectId)database.ConvertToObjectId(blockHandle), width, height, backgroundColor);
            return blockImage.CreateBitmapImageFromPointer();
        }

        public ImageSource GetDocumentThumbnail(string filePath)
        {
            if (File.Exists(filePath))
            {
                // Reads the drawing into a side database without opening it as a document, sharing
                // the file for reading.
                using var database = new Database(false, true);
                database.ReadDwgFile(filePath, FileOpenMode.OpenForReadAndReadShare, true, string.Empty);

                using Bitmap thumbnail = database.ThumbnailBitmap;

                if (thumbnail is not null)
                {
                    // The finally block below releases this handle even when the conversion
                    // throws.
                    IntPtr hBitmap = thumbnail.GetHbitmap();
                    try
                    {
                        return Imaging.CreateBitmapSourceFromHBitmap(
                                   hBitmap,
                                   IntPtr.Zero,
                                   Int32Rect.Empty,
                                   BitmapSizeOptions.FromEmptyOptions());
                    }
                    finally
                    {
                        DeleteObject(hBitmap);
                    }
                }

                // A drawing saved without a thumbnail yields null.
                return null;
            }
            else
            {
                Logger.LogAction(LogLevel.LogDebug, $"Preview image could not be generated because file with name {filePath} does not exist.");
            }

            return null;
        }

        /// <summary>
        /// Works on the active document: creates a hatch block for the pattern in its block table,
        /// renders it at a fixed 100 by 100 pixels, and saves it as PNG, overwriting any existing
        /// file. Width and height go only to the block helper. Returns false only when rendering
        /// yields no image.
        /// </summary>
        public bool SaveHatchImage(string saveFilePath, string patternName, double width, double height)
        {
            using var transaction = _documentManager.ActiveDocument.StartTransaction(true);
            var database = _documentManager.ActiveDocument.Database;
            var table = transaction.GetObjectByHandle<IBlockTable>(database.BlockTableHandle, DBObjectOpenMode.ForWrite);

            var realId = BlockImageHelper.CreateImageBlockHatch(transaction, table, patternName, width, height);

            var backgroundColor = Color.FromRgb(255, 255, 255);
            var blockImage = Autodesk.AutoCAD.Internal.Utils.GetBlockImage((ObjectId)database.ConvertToObjectId(realId), 100, 100, backgroundColor);
            ImageSource img = blockImage.CreateBitmapImageFromPointer();

            if (img is not null)
            {
                using (var fileStream = new FileStream(saveFilePath, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(img as BitmapSource));
                    encoder.Save(fileStream);
                    return true;
                }
            }

            return false;
        }
    }
}
