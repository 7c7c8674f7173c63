/*
 * Links a remote geodata service to the active drawing for KLIC messages. GetKlicData uploads a
 * message file, takes layer mappings from settings or from the mapping service, and waits for a
 * processing job to finish. InsertKlicData draws the message border and tags it with extended data
 * under one application name. It then attaches the result drawing as an external reference and can
 * lay a merged PNG behind it. GetLoadedKlicMessages finds the tagged polylines again to rebuild
 * KlicMessage objects, and Remove deletes a message's content and border, so that shared
 * application name ties insert, list and remove together.
 */
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Net.Http;
using System.Threading.Tasks;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data.Interfaces;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.Desktop.Common.Utils;
using System;
using MELDERIA.IxleRex.Data.DataModels.Klic;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using System.Linq;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.Desktop.Common.Enumerations;

namespace MELDERIA.IxleRex.Core.Services
{
    public class KlicService : IKlicService
    {
        /// <summary>
        /// Application name for the border's extended data; SelectAllPolylinesByXData and
        /// GetCustomXData read under this same name, so borders tagged under any other name are not
        /// listed again.
        /// </summary>
        private const string _klicAppName = "Klicmelding_IXLEREX_20";
        private readonly IDocumentManager _documentManager;
        private readonly INlcsService _nlcsService;
        private readonly IMappingService _mappingService;
        private readonly IGeoDataClient _geoDataClient;
        private readonly IDrawHandler _drawHandler;
        private readonly ISelectionHandler _selectionHandler;
        private readonly KlicSettings _klicSettings;

        public KlicService(IDocumentManager documentManager, INlcsService nlcsService, IMappingService mappingService, IGeoDataClient geoDataClient, IDrawHandler drawHandler, ISelectionHandler selectionHandler, KlicSettings klicSettings)
        {
            _documentManager = documentManager;
            _nlcsService = nlcsService;
            _mappingService = mappingService;
            _geoDataClient = geoDataClient;
            _drawHandler = drawHandler;
            _selectionHandler = selectionHandler;
            _klicSettings = klicSettings;
        }

        /// <summary>
        /// Returns null when there is no active document, when the border layer is not found, or
        /// when any step throws (the exception is logged); a KlicMessage wrapping the new border is
        /// returned only after Commit.
        /// </summary>
        public async Task<KlicMessage> InsertKlicData(IDrawableEntity border, IDrawingModel drawing, string klicMessageName, string klicMessageType, string klicNumber, string klicFolder, IProgressHelper progressHelper)
        {
            try
            {
                var activeDocument = _documentManager.ActiveDocument;
                if (activeDocument != null)
                {
                    // The border always goes on this fixed layer; if the lookup fails nothing is
                    // drawn and the method falls through to return null.
                    ISearchResult layerNameBorder = await _nlcsService.FindLayerByName("X-XX-AL-GRENS_PROJECT-G");
                    if (layerNameBorder?.HasBeenFound == true)
                    {
                        // Every drawing change below shares this one transaction, which is
                        // committed only after the optional image step has either inserted the
                        // image or logged its failure.
                        using (ITransaction transaction = activeDocument.StartTransaction())
                        {
                            var klicBorderLine = _drawHandler.CreatePolyline(border.Coordinates, layerNameBorder.Layer);
                            if (klicBorderLine != null)
                            {
                                // Type, Name and KlicNumber are exactly the three keys
                                // GetLoadedKlicMessages later requires; a border missing any of
                                // them is skipped when messages are listed.
                                klicBorderLine.SetCustomXData(transaction, activeDocument.Database, _klicAppName,
                                    new KeyValuePair<string, string>("Type", klicMessageType),
                                    new KeyValuePair<string, string>("Name", klicMessageName),
                                    new KeyValuePair<string, string>("KlicNumber", klicNumber));
                            }

                            _documentManager.ZoomTo(klicBorderLine, false);

                            // The xref file name is built from the number, e.g. number 123 gives
                            // Klicmelding_xref_123.dwg, and the border's handle is passed along
                            // with it.
                            await _drawHandler.CreateDrawingAsExternalReference(drawing, $"Klicmelding_xref_{klicNumber}.dwg", klicBorderLine.Handle, progressHelper);

                            // Comparing with true makes a null setting count as off.
                            if (_klicSettings.IncludeBackgroundImage == true)
                            {
                                // Pad naar de map waar het bestand van de tekening zelf wordt opgeslagen
                                string? drawingFilePath = Path.GetDirectoryName(activeDocument.Name);
                                // Only PNG files in the bronnen subfolder of the message folder
                                // are used; a missing folder yields an empty list, and CopyImages
                                // then writes nothing.
                                var listImages = GetImagesFromFolder(Path.Combine(klicFolder, "bronnen"));
                                // The merged image sits next to the drawing file, e.g.
                                // Klicmelding_image_123.png for number 123.
                                string klicImageFilePath = Path.Combine(drawingFilePath, $"Klicmelding_image_{klicNumber}.png");
                                CopyImages(listImages, klicImageFilePath);

                                // The pattern only matches when the call returns a long handle;
                                // any other result takes the logged error branch, and the border
                                // is still committed without an image.
                                if (activeDocument.Database.AddImageFromFile(transaction, klicImageFilePath) is long klicImageHandle)
                                {
                                    // The border is fetched again by handle through this
                                    // transaction before its extent is read.
                                    var border2 = transaction.GetObjectByHandle<IPolyline>(klicBorderLine.Handle);
                                    ICoordinate insertPoint = border2.MinPoint;
                                    // Width and height are the spread of the border's vertices,
                                    // e.g. X values 10, 40 and 25 give a width of 30; the image is
                                    // placed at the border's minimum point with that height and
                                    // width.
                                    double width = border2.Coordinates.Max(c => c.X) - border2.Coordinates.Min(c => c.X);
                                    double height = border2.Coordinates.Max(c => c.Y) - border2.Coordinates.Min(c => c.Y);
                                    activeDocument.InsertImage(transaction, klicImageHandle, border2, insertPoint, height, width);
                                }
                                else
                                {
                                    Logger.LogAction(LogLevel.LogError, "Failed to add image to drawing");
                                }
                            }

                            transaction.Commit();

                            return new KlicMessage(klicBorderLine, klicMessageName, klicMessageType, klicNumber);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // The doubled braces keep a literal {0} in the message for LogException to fill.
                Logger.LogException(exception, $"Unexpected error occurred while loading klic message with number {klicNumber}: {{0}}");
            }
            return null;

        }

        /// <summary>
        /// Lees de png-bestanden uit een map in
        /// </summary>
        /// <param name="folderName">Volledige mappad naar deze map</param>
        /// <returns>Lijst met afbeeldigen</returns>
        private IEnumerable<string> GetImagesFromFolder(string folderName)
        {
            // Only the top level of the folder is searched, not its subfolders.
            var listImages = new List<string>();
            if (Directory.Exists(folderName))
            {
                listImages.AddRange(Directory.GetFiles(folderName, "*.png"));
            }
            return listImages;
        }

        /// <summary>
        /// Merges all PNGs into one file by drawing each at the top-left corner of the first image
        /// at its own size, so later images overlay earlier ones. The first image is saved once
        /// before the loop and again afterwards with the overlays. Nothing happens when the list is
        /// empty or the target already exists, so an image merged earlier for the same number is
        /// reused as is.
        /// </summary>
        private void CopyImages(IEnumerable<string> listImages, string klicImageFilePath)
        {
            if (listImages.Count() > 0 && !File.Exists(klicImageFilePath))
            {
                // Eerste afbeelding oplaan als uitgangspunt
                Bitmap bitmapDef = new Bitmap(listImages.ElementAt(0));
                bitmapDef.Save(klicImageFilePath, System.Drawing.Imaging.ImageFormat.Png);

                using (Graphics grp = Graphics.FromImage(bitmapDef))
                {
                    foreach (string filename in listImages)
                    {
                        var point = new Point(0, 0);
                        Bitmap bitmap = new Bitmap(filename);
                        grp.DrawImage(bitmap, new Rectangle(point.X, point.Y, bitmap.Width, bitmap.Height));
                    }
                }

                bitmapDef.Save(klicImageFilePath, System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        /// <summary>
        /// Uploads the file, then sends a processing job that refers to the uploaded copy and
        /// awaits its result; returns null when the path is empty or missing, or when the upload
        /// gives back no temporary path.
        /// </summary>
        public async Task<IKlicMeldingResponse> GetKlicData(string filePath)
        {
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                using (MultipartFormDataContent formData = CreateKlicFormData(filePath))
                {
                    // The service answers with a temporary file path, and the request built below
                    // refers to that path instead of sending the file again.
                    string tempFilePath = await _geoDataClient.PostFormData("klic/file?api-version=2.0", formData);

                    if (!string.IsNullOrEmpty(tempFilePath))
                    {
                        var layerMappings = _klicSettings.LayerMappings;
                        // Mappings from settings take precedence; the mapping service is asked
                        // only when none are configured, which includes an empty list.
                        if (layerMappings == null || !layerMappings.Any())
                        {
                            layerMappings = await _mappingService.GetKlicMappings();
                        }
                        var request = CreateKlicRequest(filePath, tempFilePath, layerMappings);
                        // The process and download endpoints are passed together with "KLIC" as
                        // job name, and the result is returned as a KlicDataResponse.
                        return await _geoDataClient.PostJobAndAwaitResult<IKlicRequest, KlicDataResponse>("klic/process?api-version=2.0", "klic/download?api-version=2.0", "KLIC", request);
                    }
                }
            }
            else
            {
                Logger.LogAction(LogLevel.LogError, $"File '{filePath}' does not exist or is empty.");
            }
            return null;
        }

        /// <summary>
        /// Gives back an empty list, not null, when there is no active document or no polyline
        /// tagged under the application name.
        /// </summary>
        public IEnumerable<KlicMessage> GetLoadedKlicMessages()
        {
            IDocument? activeDocument = _documentManager.ActiveDocument;
            if (activeDocument != null)
            {
                using (var transaction = activeDocument.StartTransaction())
                {
                    IEnumerable<IPolyline>? polylines = _selectionHandler.SelectAllPolylinesByXData(transaction, _klicAppName);
                    if (polylines != null)
                    {
                        return GetLoadedKlicMessages(transaction, polylines);
                    }
                }
            }
            return new List<KlicMessage>();
        }

        /// <summary>
        /// One transaction first removes the document content matched by the message's name and
        /// number, then erases the border polyline if there is one.
        /// </summary>
        public void Remove(KlicMessage klicMessage)
        {
            var document = _documentManager.ActiveDocument;
            if (document != null)
            {
                using (var transaction = document.StartTransaction())
                {
                    document.Remove(transaction, klicMessage.Name, klicMessage.KlicNumber);
                    klicMessage.Border?.Erase(transaction);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Asks the geodata service for the largest file size it accepts.
        /// </summary>
        public async Task<int> GetMaxFileSize()
        {
            return await _geoDataClient.Get<int>("klic/maxfilesize");
        }

        private IEnumerable<KlicMessage> GetLoadedKlicMessages(ITransaction transaction, IEnumerable<IPolyline> polylines)
        {
            var klicMessages = new List<KlicMessage>();
            foreach (var polyline in polylines)
            {
                var xData = polyline.GetCustomXData(transaction, _klicAppName);
                // Polylines lacking any of the three keys written by InsertKlicData are left out.
                if (xData.ContainsKey("Type") && xData.ContainsKey("Name") && xData.ContainsKey("KlicNumber"))
                {
                    klicMessages.Add(new KlicMessage(polyline, xData["Name"], xData["Type"], xData["KlicNumber"]));
                }
            }
            return klicMessages;
        }

        private IKlicRequest CreateKlicRequest(string filePath, string tempFilePath, IEnumerable<IKlicLayerMapping> layerMappings)
        {
            // The request carries the folder of the original file, not the file name.
            string? directory = Path.GetDirectoryName(filePath);
            // The five Include flags are read with .Value, so each must be set. Line weights are
            // divided by 100 as nullable doubles, e.g. a setting of 25 becomes 0.25, and a null
            // weight stays null.
            return new KlicRequest(
                directory,
                layerMappings,
                _klicSettings.IncludeGeometry.Value,
                _klicSettings.IncludeDimensions.Value,
                _klicSettings.IncludeAnnotations.Value,
                _klicSettings.IncludeAdministratorInLayerName.Value,
                _klicSettings.IncludeNumberInLayerName.Value,
                _klicSettings.AnnotationColor,
                (double?)_klicSettings.AnnotationLineWeight / 100,
                _klicSettings.DimensionColor,
                (double?)_klicSettings.DimensionLineWeight / 100,
                _klicSettings.EvZoneColor,
                (double?)_klicSettings.EvZoneLineWeight / 100,
                tempFilePath);
        }

        /// <summary>
        /// Wraps the file's bytes in a multipart form under the field name "file" with the original
        /// file name; any error while reading the file yields null.
        /// </summary>
        private MultipartFormDataContent CreateKlicFormData(string filePath)
        {
            try
            {
                var formData = new MultipartFormDataContent();
                var content = FileHelper.CreateBytesContentFromFile(filePath);
                formData.Add(content, "file", Path.GetFileName(filePath));
                return formData;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
