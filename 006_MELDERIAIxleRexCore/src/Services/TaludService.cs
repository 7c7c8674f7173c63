/*
 * Draws slope (talud) hatching between two curves the user picks in the active drawing. Insert
 * loops prompting for a top and bottom curve, checks them with ValidateSelection, looks up the
 * NLCS layers through the NLCS service, builds the lines with CreateTaludLines and
 * CreateTaludLine, and joins them into one block inside the transaction opened for that pair.
 * Lines alternate between short (half-length) and long, and each run ends only when the top-line
 * prompt returns nothing.
 */
using MELDERIA.IxleRex.AutoCADInterface;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;

namespace MELDERIA.IxleRex.Core.Services;
/// <inheritdoc cref="ITaludService"/>
public class TaludService : ITaludService
{
    /// <summary>
    /// Shared collaborators and settings, all injected once through the constructor and only read
    /// afterwards.
    /// </summary>
    private readonly IDocumentManager _documentManager;
    private readonly IEntityFactory _entityFactory;
    private readonly IMessageHandler _errorHandler;
    private readonly ILanguageResourceManager _languageResourceManager;
    private readonly INlcsService _nlcsService;
    private readonly ISelectionHandler _selectionHandler;
    private readonly NlcsSettings _nlcsSettings;
    private readonly TaludSettings _taludSettings;

    /// <summary>
    /// Initializes a new instance of the <see cref="TaludService"/> class.
    /// </summary>
    /// <param name="documentManager">The document manager.</param>
    /// <param name="entityFactory">The entity factory.</param>
    /// <param name="errorHandler">The error handler.</param>
    /// <param name="languageResourceManager">The language resource manager.</param>
    /// <param name="nlcsService">The NLCS service.</param>
    /// <param name="selectionHandler">The selection handler.</param>
    /// <param name="nlcsSettings">The NLCS settings.</param>
    /// <param name="taludSettings">The Talud settings.</param>
    public TaludService(IDocumentManager documentManager, IEntityFactory entityFactory, IMessageHandler errorHandler, ILanguageResourceManager languageResourceManager, INlcsService nlcsService,
        ISelectionHandler selectionHandler, NlcsSettings nlcsSettings, TaludSettings taludSettings)
    {
        _documentManager = documentManager;
        _entityFactory = entityFactory;
        _errorHandler = errorHandler;
        _languageResourceManager = languageResourceManager;
        _nlcsService = nlcsService;
        _selectionHandler = selectionHandler;
        _nlcsSettings = nlcsSettings;
        _taludSettings = taludSettings;
    }

    /// <inheritdoc />
    public async Task Insert()
    {
        if (_documentManager.ActiveDocument != null)
        {
            // Each pass handles one top/bottom pair; every path except an empty top-line selection
            // goes back round, so the user can draw several slopes in one run.
            while (true)
            {
                // A fresh transaction per pass, committed only when a slope has been drawn; the
                // other paths leave the using block without calling Commit.
                using (var transaction = _documentManager.ActiveDocument.StartTransaction(true))
                {
                    var database = _documentManager.ActiveDocument.Database;
                    var topLine = _selectionHandler.SelectEntity<ICurve>(GetTaludPromptMessage("TopLine"), GetTaludPromptMessage("TopLine", "Invalid"), DBObjectOpenMode.ForRead);
                    if (topLine != null)
                    {
                        // An empty bottom-line selection falls through to the continue below and
                        // restarts at the top-line prompt rather than ending the command.
                        var bottomLine = _selectionHandler.SelectEntity<ICurve>(GetTaludPromptMessage("BottomLine"), GetTaludPromptMessage("BottomLine", "Invalid"), DBObjectOpenMode.ForRead);
                        if (bottomLine != null)
                        {
                            // The setting is taken as meters and turned into millimetres when the
                            // drawing units are millimetres, so 0.5 becomes 500.
                            double drawDistance = _taludSettings.DrawDistance.Value;

                            if (_documentManager.ActiveDocument.Units == Units.Millimeters)
                            {
                                drawDistance *= 1000;
                            }

                            // Besides the length check, this decides reverseBottomLine, which
                            // CreateTaludLines uses to walk the bottom curve from its far end.
                            if (ValidateSelection(transaction, topLine, bottomLine, drawDistance, out bool reverseBottomLine))
                            {
                                var layer = await SetTaludLayers(transaction);

                                // Truncation then rounding up to even: a top line of 3.7 with
                                // distance 0.5 gives 7.4, truncated to 7, then 8, so top points
                                // sit at 0, 0.5 … 3.5. ValidateSelection guarantees at least 1
                                // before rounding, so the division on the next line never divides
                                // by zero.
                                int numberOfLines = (int) (topLine.Length / drawDistance);
                                numberOfLines += numberOfLines % 2; // Create always an even number of lines.
                                // The bottom curve is split into the same number of steps, so both
                                // ends of each line progress in step even when the curves differ
                                // in length.
                                double drawDistanceBottomLine = bottomLine.Length / numberOfLines;


                                // Separate layers for long and short lines; when either is not
                                // found, the general talud layer from SetTaludLayers is used for
                                // it instead.
                                string longLayerName = $"{_nlcsSettings.StatusLastSelected}-{_nlcsSettings.DisciplineLastSelected}-GW-TALUDARCERING_LANG-G";
                                string shortLayerName = $"{_nlcsSettings.StatusLastSelected}-{_nlcsSettings.DisciplineLastSelected}-GW-TALUDARCERING_KORT-G";
                                ISearchResult longLayerSearchResult = await _nlcsService.FindLayerByName(longLayerName);
                                ISearchResult shortLayerSearchResult = await _nlcsService.FindLayerByName(shortLayerName);


                                var taludLines = CreateTaludLines(transaction, topLine, bottomLine, longLayerSearchResult.HasBeenFound ? longLayerSearchResult.Layer : layer,
                                    shortLayerSearchResult.HasBeenFound ? shortLayerSearchResult.Layer : layer,
                                    drawDistance, drawDistanceBottomLine, numberOfLines, _taludSettings.DrawPerpendicular.Value, reverseBottomLine);
                                // The block is based at the top line's MinPoint and placed on the
                                // general talud layer.
                                _entityFactory.JoinIntoBlock(transaction, _documentManager.ActiveDocument.Database, taludLines, layer, topLine.MinPoint);
                                transaction.Commit();
                                continue;
                            }

                            // Reached when the top line is not longer than the draw distance.
                            _errorHandler.ShowMessage(MessageOption.GenerateOkOption(), "Talud_InvalidLines");
                            continue;
                        }

                        continue;
                    }
                }

                break;
            }
        }
    }

    /// <summary>
    /// Builds one line per step; a step whose top or bottom point comes back null is skipped, and
    /// on any exception the message is shown and the lines made so far are still returned.
    /// </summary>
    private IEnumerable<IEntity> CreateTaludLines(ITransaction transaction, ICurve topLine, ICurve bottomLine, ILayerProperties layerLong, ILayerProperties layerShort,
         double drawDistance, double drawDistanceBottomLine, int numberOfLines, bool drawPerpendicular, bool reverseBottomLine)
    {
        var lines = new List<IEntity>();
        IDatabase database = _documentManager.ActiveDocument.Database;

        try
        {
            for (int i = 0; i < numberOfLines; i++)
            {
                var currentPoint = topLine.GetPointAtDistance(transaction, drawDistance * i);

                // When reversed, step i maps to numberOfLines - i, so step 0 pairs the top start
                // with the bottom curve's end.
                int bottomLinePointIndex = reverseBottomLine ? numberOfLines - i : i;
                // With perpendicular drawing the bottom point is projected from the top point, and
                // the evenly spaced bottom distance is ignored.
                var bottomPoint = drawPerpendicular ? bottomLine.GetPerpendicularPoint(transaction, topLine, currentPoint, _documentManager.ActiveDocument.Units) : bottomLine.GetPointAtDistance(transaction, drawDistanceBottomLine * bottomLinePointIndex);

                if (currentPoint != null && bottomPoint != null)
                {
                    // Even steps, including the first at i = 0, are short lines and odd steps
                    // long, giving the alternating pattern.
                    bool isShortLine = i % 2 == 0;
                    ILayerProperties layer = isShortLine ? layerShort : layerLong;
                    var line = CreateTaludLine(transaction, database, currentPoint, bottomPoint, layer, isShortLine);
                    if (line != null)
                    {
                        lines.Add(line);
                    }
                }
            }
        }
        catch (Exception)
        {
            _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "Talud_Unexpected");
        }

        return lines;
    }

    private IEntity CreateTaludLine(ITransaction transaction, IDatabase database, ICoordinate startPoint, ICoordinate endPoint, ILayerProperties layer, bool createHalfLine)
    {
        // To be able to create a half-line with the previously generated lines to connect.
        if (createHalfLine)
        {
            // The end becomes the midpoint: start (0,0) and end (4,2) give (2,1).
            endPoint = new Coordinate((startPoint.X + endPoint.X) / 2, (startPoint.Y + endPoint.Y) / 2);
        }

        return _entityFactory.CreateLine(transaction, database, startPoint, endPoint, layer);
    }

    private bool ValidateSelection(ITransaction transaction, ICurve topLine, ICurve bottomLine, double drawDistance, out bool reverseBottomLine)
    {
        // Stays false when both bottom ends are equally far from the top start.
        reverseBottomLine = false;
        // Check if the drawing distance between lines is small enough to be drawn on the selected topline with at least 1 line.
        if (topLine.Length > drawDistance)
        {
            // Make sure we can draw taludlines from the same start points on topline.
            // But we must define from which line we can start drawing, depending on which points are closest to the toplines startpoint.
            double topToStart = GeometryHelper.GetDistance2D(topLine.StartPoint.X, topLine.StartPoint.Y, bottomLine.StartPoint.X, bottomLine.StartPoint.Y);
            // If the bottom curve's end is nearer the top line's start than its start is, the
            // curves run opposite ways, so the bottom is walked in reverse.
            double topToEnd = GeometryHelper.GetDistance2D(topLine.StartPoint.X, topLine.StartPoint.Y, bottomLine.EndPoint.X, bottomLine.EndPoint.Y);

            if (topToStart > topToEnd)
            {
                reverseBottomLine = true;
            }

            return true;
        }

        return false;
    }

    private async Task<ILayerProperties> SetTaludLayers(ITransaction transaction)
    {
        // Layer name built from the last selected NLCS status and discipline; when found it
        // becomes the current layer with its colour, line type and weight.
        string layerName = $"{_nlcsSettings.StatusLastSelected}-{_nlcsSettings.DisciplineLastSelected}-GW-TALUDARCERING-G";
        ISearchResult result = await _nlcsService.FindLayerByName(layerName);
        var layer = result.Layer;
        if (result is not null && result.HasBeenFound)
        {
            _documentManager.ActiveDocument.Database.SetCurrentLayer(transaction, layer.LayerName, layer.Color, layer.LineType, layer.LineWeight);
        }
        else
        {
            Logger.LogAction(LogLevel.LogInformation, "Talud layer could not be found, using current layer instead.");
        }

        // Returned whether or not the search found it; Insert uses it for the block and as the
        // fallback for long and short lines.
        return layer;
    }

    private string GetTaludPromptMessage(params string[] subTopics)
    {
        // Sub-topics pick the text, e.g. ("TopLine", "Invalid") for the retry prompt after an
        // invalid top-line pick.
        return _languageResourceManager.GetTranslatedTextValue("PromptMessages", "Talud", subTopics);
    }
}
