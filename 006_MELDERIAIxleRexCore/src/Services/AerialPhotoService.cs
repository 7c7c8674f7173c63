/*
 * Downloads the background images produced by a geo-data job and places each one in the active
 * drawing. DownloadAerialPhotos reads the job's image list and passes each entry in turn to
 * DownloadAndInsert. DownloadAndInsert saves the file into the drawing's folder, adds it to the
 * drawing database and inserts it at the server-given position and size, scaled from metres to
 * drawing units and optionally clipped by a polyline. Failures are reported through the message
 * handler rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations;

namespace MELDERIA.IxleRex.Core.Services
{
    public class AerialPhotoService : IAerialPhotoService
    {
        private readonly IDocumentManager _documentManager;
        private readonly IMessageHandler _errorHandler;
        private readonly IGeoDataClient _geoDataClient;
        private readonly PdokSettings _settings;

        public AerialPhotoService(IDocumentManager documentManager, IMessageHandler errorHandler, IGeoDataClient geoDataClient, PdokSettings settings)
        {
            _documentManager = documentManager;
            _errorHandler = errorHandler;
            _geoDataClient = geoDataClient;
            _settings = settings;
        }

        public async Task DownloadAerialPhotos(string jobId, long? clipBoundaryHandle, MapType mapType)
        {
            // Any map type other than Aerial or Infrared, including BgtMap, reads the "bgtmap" job
            // result.
            var fileName = mapType switch
            {
                MapType.Aerial => "aerialphoto",
                MapType.Infrared => "infraredphoto",
                _ => "bgtmap",
            };
            var photos = await _geoDataClient.GetJobResult<IEnumerable<BackgroundImage>>(jobId, fileName);
            // A null result ends silently without a message; each photo is awaited before the next
            // starts, so each gets its own transaction.
            if (photos != null)
            {
                foreach (var photo in photos)
                {
                    await DownloadAndInsert(photo, clipBoundaryHandle);
                }
            }
        }

        private async Task DownloadAndInsert(BackgroundImage photo, long? clipBoundaryHandle)
        {
            var doc = _documentManager.ActiveDocument;
            string downloadFolder = doc.DwgFolder;
            // The folder is created if missing so the download has a target.
            if (!Directory.Exists(downloadFolder))
            {
                Directory.CreateDirectory(downloadFolder);
            }
            
            var fileName = Path.GetFileName(photo.FilePath);
            // Only the file name of the server path is kept, so server-side folders are dropped
            // and the file lands directly in the drawing folder.
            var filePath = Path.Combine(downloadFolder, Path.GetFileName(photo.FilePath));
            // The route comes from each photo's own MapType, not the mapType passed to
            // DownloadAerialPhotos; unlisted types fall back to the AerialPhoto route.
            var routeName = photo.MapType switch
            {
                MapType.Aerial => "AerialPhoto",
                MapType.Infrared => "InfraredPhoto",
                MapType.BgtMap => "BgtMap",
                _ => "AerialPhoto",
            };
            // For Year 2022, ZoomFactor 14 and file "tile.tif" on an aerial photo this gives
            // "AerialPhoto/download?aerialPhotoYear=2022&tileMatrixValue=14&downloadFile=tile.tif".
            var url = $"{routeName}/download?aerialPhotoYear={photo.Year}&tileMatrixValue={photo.ZoomFactor}&downloadFile={fileName}";
            if (await _geoDataClient.DownloadFile(url, filePath))
            {
                using (var t = doc.StartTransaction(true))
                {
                    var fileId = doc.Database.AddImageFromFile(t, filePath);
                    // When the image can't be added, Commit is skipped and the user is told.
                    if (fileId != null)
                    {
                        IPolyline? polyline = null;
                        if (clipBoundaryHandle != null)
                        {
                            // The boundary is opened read-only within the same transaction that
                            // inserts the image.
                            polyline = t.GetObjectByHandle<IPolyline>((long)clipBoundaryHandle, DBObjectOpenMode.ForRead);
                        }
                        // The server gives the insertion point and size in metres; the image
                        // is inserted in drawing units. A null polyline inserts the image without
                        // clipping.
                        var factor = UnitHelper.GetConversionFactor(Units.Meters, doc.Units);
                        // With a factor of 1000, a point at (155000, 463000) becomes (155000000,
                        // 463000000).
                        var insertionPoint = new Coordinate(photo.InsertionPoint.X * factor, photo.InsertionPoint.Y * factor);
                        // Height is passed before width, matching the parameter order InsertImage
                        // takes here.
                        doc.InsertImage(t, (long)fileId, polyline, insertionPoint, photo.Height * factor, photo.Width * factor);
                        t.Commit();
                    }
                    else
                    {
                        var options = MessageOption.GenerateOkLogOptions();
                        _errorHandler.ShowMessage(options, "AerialPhoto_AddImageFromFileFailed");
                    }
                }
            }
            else
            {
                // A failed download only shows a message; the loop in DownloadAerialPhotos carries
                // on with the next photo.
                var options = MessageOption.GenerateOkLogOptions();
                _errorHandler.ShowMessage(options, "AerialPhoto_DownloadFailed");
            }
        }
    }
}
