/*
 * Lets the user pick an area and start a 3D building download for it. The area comes from a map
 * polygon, from the drawing's current selection (kept in SelectedArea through the
 * ElementSelectionChanged subscription), or from an interactive polyline prompt, tried in that
 * order. Before sending, the area is checked against the size limit and a telemetry event with the
 * area in square metres is tracked. After the service call, success shows a bubble notification
 * and raises DownloadStarted, and failure shows an error message. CanStart re-runs the size check
 * on each read, which also refreshes CannotStartMessage.
 */
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Data.Constants;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using static MELDERIA.IxleRex.ViewModels.Extensions.InterfaceExtensions;

namespace MELDERIA.IxleRex.ViewModels.Buildings3D;

public class Buildings3DViewModel : ViewModelBase, IBuildings3DViewModel
{
    private readonly IDocumentManager _documentManager;
    private readonly ISelectionHandler _selectionHandler;
    private readonly IBuildings3DService _buildings3DService;
    private readonly IMessageHandler _errorHandler;
    private readonly ILanguageResourceManager _languageResourceManager;
    private readonly ITelemetryClient _telemetryClient;


    /// <summary>
    /// True while the polyline prompt is open; any assignment to SelectedArea resets it to false.
    /// </summary>
    private bool _isSelectingArea = false;
    private IPolyline _selectedArea;
    private string _cannotStartMessage;

    private const string _telemetryEventName = "3D BAG - Start";

    public event Action DownloadStarted;

    public Buildings3DViewModel(
        IDocumentManager documentManager,
        ISelectionHandler selectionHandler,
        IBuildings3DService buildings3DService,
        IMapViewModel mapViewModel,
        IMessageHandler errorHandler,
        ILanguageResourceManager languageResourceManager,
        ITelemetryClient telemetryClient)
    {
        _documentManager = documentManager;
        _selectionHandler = selectionHandler;
        _buildings3DService = buildings3DService;
        MapViewModel = mapViewModel;
        _errorHandler = errorHandler;
        _languageResourceManager = languageResourceManager;
        _telemetryClient = telemetryClient;

        // Keeps SelectedArea in sync with the drawing: exactly one selected polyline becomes the
        // area, and any other selection clears it.
        _documentManager.ElementSelectionChanged += (s, e) => UpdateSelection(e);

        CommandSendRequest = new RelayCommand(async (_) => await SendRequest());
    }

    public ICommand CommandSendRequest { get; set; }

    public IPolyline SelectedArea
    {
        get => _selectedArea;
        set
        {
            _selectedArea = value;
            IsSelectingArea = false;
            // CanStart and SelectedAreaSize are computed from the area, so they are notified here
            // as well.
            NotifyPropertiesChanged(nameof(SelectedArea), nameof(CanStart), nameof(SelectedAreaSize));
        }
    }
    public IMapViewModel MapViewModel { get; }
    /// <summary>
    /// Null when no area is selected; otherwise formatted in km² or m² by GetAreaDisplay.
    /// </summary>
    public string SelectedAreaSize => SelectedArea?.GetAreaDisplay(_documentManager.ActiveDocument);
    /// <summary>
    /// Evaluated on every read and, as a side effect, updates CannotStartMessage.
    /// </summary>
    public bool CanStart => CheckAreaSelection();
    public string CannotStartMessage
    {
        get => _cannotStartMessage;
        private set
        {
            _cannotStartMessage = value;
            NotifyPropertiesChanged(nameof(CannotStartMessage));
        }
    }

    public bool IsSelectingArea
    {
        get => _isSelectingArea;
        set
        {
            _isSelectingArea = value;
            NotifyPropertiesChanged(nameof(IsSelectingArea));
        }
    }

    private async Task SendRequest()
    {
        // Short-circuit order matters: a map polygon wins and is inserted first, then an already
        // selected polyline, and only if both are absent is the user prompted; a prompt that
        // yields nothing ends the method without any message.
        if (await HasMapSelection() || SelectedArea != null || ChooseArea())
        {
            if (CheckAreaSelection())
            {
                // Tracked before the request, so the event is recorded even when the service call
                // then fails.
                _telemetryClient.TrackEvent(_telemetryEventName,null,CreateTelemetryMetrics());
                var result = await _buildings3DService.Send3DBuildingsRequest(
                    SelectedArea.GetCoordinatesInMeters(_documentManager.ActiveDocument.Units),
                    SelectedArea.DisplayHandle,
                    SelectedArea.Handle);

                if (result)
                {
                    // The product name is passed as the format argument of the translated message
                    // text.
                    _documentManager.ActiveDocument.ShowBubbleMessage(
                    Resource.GetTranslatedValueByKey("Notifications_ProcessStarted_Caption"),
                    string.Format(Resource.GetTranslatedValueByKey("Notifications_ProcessStarted_Message"), "3D BAG"), false);
                    DownloadStarted?.Invoke();
                }
                else
                {
                    _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "Buildings3D_RequestFailed");
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the prompt yielded a polyline; the SelectedArea setter already clears
    /// IsSelectingArea, so the flag ends up false either way.
    /// </summary>
    private bool ChooseArea()
    {
        IsSelectingArea = true;
        SelectedArea = _selectionHandler.SelectEntity<IPolyline>(
            Resource.GetTranslatedValueByKey("PromptMessages_SelectPolyline"),
            Resource.GetTranslatedValueByKey("PromptMessages_InvalidSelection_Polyline"),
            DBObjectOpenMode.ForRead);

        if (SelectedArea != null)
        {
            IsSelectingArea = false;
            return true;
        }
        return false;
    }

    private async Task<bool> HasMapSelection()
    {
        // A null polygon or one with fewer than three points cannot enclose an area, so it is
        // ignored and the next area source is tried.
        if (MapViewModel.SelectedPolygon != null && MapViewModel.SelectedPolygon.Count() >= 3)
        {
            await MapViewModel.InsertSelection();
            return true;
        }
        return false;
    }

    private void UpdateSelection(IEnumerable<IEntity> e)
    {
        // Checking the count before First keeps an empty selection from throwing; a single entity
        // that is not a polyline also clears the area.
        if (e.Count() == 1 && e.First() is IPolyline polyline)
        {
            SelectedArea = polyline;
        }
        else
        {
            SelectedArea = null;
        }
    }

    /// <summary>
    /// Rejects only areas larger than 10 km²; a missing document or area passes and sets an
    /// empty message.
    /// </summary>
    private bool CheckAreaSelection()
    {
        if (_documentManager.ActiveDocument != null
            && SelectedArea != null
            && SelectedArea.GetAreaIn(_documentManager.ActiveDocument, Desktop.Common.Enumerations.Units.Kilometers) > PdokConstants.MaxAreaKm2)
        {
            // The limit is passed in as the format argument.
            CannotStartMessage = string.Format(_languageResourceManager.GetTranslatedTextValue("Pdok", "CannotStart", "TooLarge"), PdokConstants.MaxAreaKm2);
            return false;
        }

        CannotStartMessage = string.Empty;
        return true;
    }

    private Dictionary<string,double> CreateTelemetryMetrics()
    {
        Dictionary<string, double> metrics = new Dictionary<string, double>();
        // Area in square metres, or 0 when no area is selected.
        metrics.Add("Oppervlakte", SelectedArea?.GetAreaIn(_documentManager.ActiveDocument, Desktop.Common.Enumerations.Units.Meters) ?? 0.0);

        return metrics;
    }
}
