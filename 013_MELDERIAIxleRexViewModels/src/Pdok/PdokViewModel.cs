/*
 * Drives the panel that requests map data for an area of the open drawing: BGT, BRK and GWSW
 * topography, and aerial or infrared photo tiles. Users pick a dataset and an area, which is a
 * single selected polyline, a polygon from MapViewModel, or a polyline picked at a prompt.
 * SendRequest then hands the area's coordinates in meters to the service. Dependent flags such as
 * CanStart and the availability properties have no stored state; each setter raises change
 * notifications for them so the bindings read them again. Theme selections, the aerial year,
 * expander state and transparency are kept in PdokSettings. Create must be used instead of the
 * constructor so that themes and photo years are loaded before the first use.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data.Constants;
using MELDERIA.IxleRex.Data.Enumerations;
using MELDERIA.IxleRex.Interfaces.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Common;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Extensions;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Utils;
using System.Windows.Input;
using Resource = MELDERIA.Desktop.Common.Utils.Resource;
using ZoomFactor = MELDERIA.IxleRex.Core.Enumerations.ZoomFactor;

namespace MELDERIA.IxleRex.ViewModels.Pdok;

public class PdokViewModel : ViewModelBase, IPdokViewModel
{
	/// <summary>
	/// The same event name is sent for every dataset; the dataset and its options go in the
	/// properties built by CreateTelemetryProperties.
	/// </summary>
	private const string _telemetryEventName = "PDOK - Start";

	private readonly IDocumentManager _documentManager;

	private readonly ISelectionHandler _selectionHandler;

	private readonly IDialogManager _dialogManager;

	private readonly IViewModelFactory _viewModelFactory;

	private readonly IPdokService _pdokService;

	private readonly GeneralSettings _generalSettings;

	private readonly PdokSettings _pdokSettings;

	private readonly IMessageHandler _errorHandler;

	private readonly ILanguageResourceManager _languageResourceManager;

	private readonly ITelemetryClient _telemetryClient;

	private bool _useInfraRed;

	private bool _useBgtBackgroundMap;

	private bool _isSelectingArea;

	private bool _useTesselation;

	/// <summary>
	/// The polyline that bounds the request; it is replaced by drawing selection changes, by the
	/// prompt in ChooseArea, or cleared to null.
	/// </summary>
	private IPolyline? _selectedArea;

	/// <summary>
	/// The tiles covering SelectedArea at the current zoom and year, as last returned by the
	/// service; null when no single polyline is selected.
	/// </summary>
	private IEnumerable<IWebMapTile>? _selectedPhotoTiles;

	private ZoomFactor _zoomFactor;

	private string? _cannotStartMessage;

	private PdokDataset? _selectedDataset;

	private string? _pdokStatusUrl;

	/// <summary>
	/// The full year list from the service; _infraredPhotoVersions is the same list without
	/// Ortho2021.
	/// </summary>
	private IEnumerable<AerialPhotoVersion>? _aerialPhotoVersions;

	private IEnumerable<AerialPhotoVersion>? _infraredPhotoVersions;

	public IMapViewModel MapViewModel { get; }

	public ICommand CommandSendRequest { get; set; }

	public ICommand CommandSelectFeatureTypes { get; set; }

	public INapHeightsViewModel NapHeightsViewModel { get; }

	public IPolyline? SelectedArea
	{
		get
		{
			return _selectedArea;
		}
		set
		{
			// Tiles are not refreshed here; UpdateSelection, ChooseArea and SendRequest request
			// them after setting the area.
			_selectedArea = value;
			// Setting any area, including null after a cancelled prompt, ends selection mode.
			IsSelectingArea = false;
			NotifyPropertiesChanged("SelectedArea", "SelectedAreaSize", "HasTopographyAreaBeenSelected", "HasAerialPhotoAreaBeenSelected", "CanStart");
		}
	}

	/// <summary>
	/// Null when no area is selected; otherwise the area is formatted using the active document's
	/// units.
	/// </summary>
	public string? SelectedAreaSize => _selectedArea?.GetAreaDisplay(_documentManager.ActiveDocument);

	public IEnumerable<IWebMapTile>? SelectedPhotoTiles
	{
		get
		{
			return _selectedPhotoTiles;
		}
		set
		{
			_selectedPhotoTiles = value;
			NotifyPropertiesChanged("SelectedPhotoTilesDisplay");
		}
	}

	public string? SelectedPhotoTilesDisplay
	{
		get
		{
			if (SelectedPhotoTiles == null)
			{
				return string.Empty;
			}
			// Passes the bounding range of the tiles to the format string; for tiles in rows 3 to
			// 5 and columns 10 to 12 the arguments are 3, 10, 5, 12.
			return string.Format(Resource.GetTranslatedValueByKey("Pdok_AerialPhotos_SelectedTiles"), SelectedPhotoTiles.Min((IWebMapTile t) => t.Row), SelectedPhotoTiles.Min((IWebMapTile t) => t.Column), SelectedPhotoTiles.Max((IWebMapTile t) => t.Row), SelectedPhotoTiles.Max((IWebMapTile t) => t.Column));
		}
	}

	public IEnumerable<SelectableItem<IPdokTheme>>? BgtThemes { get; set; }

	public IEnumerable<SelectableItem<IPdokTheme>>? BrkThemes { get; set; }

	public IEnumerable<SelectableItem<IPdokTheme>>? GwswThemes { get; set; }

	/// <summary>
	/// True for any dataset, so an aerial choice counts as a topic too.
	/// </summary>
	public bool HasTopicBeenSelected => SelectedDataset.HasValue;

	public bool HasTopographyAreaBeenSelected
	{
		get
		{
			if (SelectedArea != null)
			{
				PdokDataset? selectedDataset = SelectedDataset;
				if (selectedDataset.HasValue)
				{
					// Holds for BGT, BRK and GWSW; aerial areas are reported by
					// HasAerialPhotoAreaBeenSelected.
					return selectedDataset.GetValueOrDefault() != PdokDataset.Aerial;
				}
			}
			return false;
		}
	}

	public bool HasAerialPhotoAreaBeenSelected
	{
		get
		{
			if (SelectedArea != null)
			{
				return SelectedDataset == PdokDataset.Aerial;
			}
			return false;
		}
	}

	public bool IsBrkSelected => SelectedDataset == PdokDataset.Brk;

	public bool IsBgtSelected => SelectedDataset == PdokDataset.Bgt;

	public bool IsGwswSelected => SelectedDataset == PdokDataset.Gwsw;

	public bool IsAerialPhotoSelected => SelectedDataset == PdokDataset.Aerial;

	public PdokDataset? SelectedDataset
	{
		get
		{
			return _selectedDataset;
		}
		set
		{
			_selectedDataset = value;
			// Notifies every property that is derived from the dataset, because none of them raise
			// notifications themselves.
			NotifyPropertiesChanged("SelectedDataset", "HasTopicBeenSelected", "HasTopographyAreaBeenSelected", "HasAerialPhotoAreaBeenSelected", "IsBrkSelected", "IsBgtSelected", "IsAerialPhotoSelected", "IsGwswSelected", "IsFeatureTypesAvailable", "IsResolutionAvailable", "IsTesselationAvailable", "IsTesselationTransparencyAvailable", "CanStart");
			// Not awaited; PdokStatusUrl changes when the lookup finishes, on a thread-pool
			// thread.
			Task.Run(() => RefreshStatusUrl());
		}
	}

	public bool UseInfraRed
	{
		get
		{
			return _useInfraRed;
		}
		set
		{
			_useInfraRed = value;
			// The infrared year list has no Ortho2021, so a stored year whose numeric value is
			// 2021 is reset to the same -1 fallback that AerialPhotoYear's getter uses.
			if ((int)AerialPhotoYear == 2021 && _useInfraRed)
			{
				AerialPhotoYear = (AerialPhotoVersion)(-1);
			}
			// AerialPhotoYears is notified because it switches between the normal and the infrared
			// list.
			NotifyPropertiesChanged("UseInfraRed", "IsResolutionAvailable", "PdokStatusUrl", "AerialPhotoYears");
			Task.Run(() => RefreshStatusUrl());
		}
	}

	public bool IsResolutionAvailable
	{
		get
		{
			if (SelectedDataset == PdokDataset.Aerial)
			{
				// Resolution can only be picked for normal aerial photos; infrared requests still
				// pass the current ZoomFactorValue.
				return !UseInfraRed;
			}
			return false;
		}
	}

	public bool UseTesselation
	{
		get
		{
			return _useTesselation;
		}
		set
		{
			_useTesselation = value;
			NotifyPropertiesChanged("UseTesselation", "IsTesselationTransparencyAvailable");
		}
	}

	public bool IsTesselationAvailable
	{
		get
		{
			PdokDataset? selectedDataset = SelectedDataset;
			if (selectedDataset.GetValueOrDefault() == PdokDataset.Bgt && selectedDataset.HasValue)
			{
				// With the background map on, BGT is requested as tiles, so fill options do not
				// apply.
				return !UseBgtBackgroundMap;
			}
			return false;
		}
	}

	public bool IsTesselationTransparencyAvailable
	{
		get
		{
			PdokDataset? selectedDataset = SelectedDataset;
			if (selectedDataset.GetValueOrDefault() == PdokDataset.Bgt && selectedDataset.HasValue && !UseBgtBackgroundMap)
			{
				// The transparency setting only matters once fill is enabled on a themed BGT
				// request.
				return UseTesselation;
			}
			return false;
		}
	}

	public int TesselationTransparency
	{
		get
		{
			// The value is stored directly in settings and raises no change notification; an unset
			// value reads as 0.
			return _pdokSettings.TesselationTransparency.GetValueOrDefault();
		}
		set
		{
			_pdokSettings.TesselationTransparency = value;
		}
	}

	public bool UseBgtBackgroundMap
	{
		get
		{
			return _useBgtBackgroundMap;
		}
		set
		{
			_useBgtBackgroundMap = value;
			// The flag changes whether BGT is sent as a themed request or as a tile map, so theme
			// and fill availability and the status URL all depend on it.
			NotifyPropertiesChanged("UseBgtBackgroundMap", "IsFeatureTypesAvailable", "IsTesselationAvailable", "IsTesselationTransparencyAvailable", "PdokStatusUrl");
			Task.Run(() => RefreshStatusUrl());
		}
	}

	public bool IsFeatureTypesAvailable
	{
		get
		{
			PdokDataset? selectedDataset = SelectedDataset;
			// BRK and GWSW always offer theme selection, BGT only without the background map,
			// while aerial and no dataset offer none; SelectThemesFeatureTypes follows the same
			// split.
			if (selectedDataset.GetValueOrDefault() != PdokDataset.Brk)
			{
				selectedDataset = SelectedDataset;
				if (selectedDataset.GetValueOrDefault() != PdokDataset.Gwsw)
				{
					selectedDataset = SelectedDataset;
					PdokDataset pdokDataset = PdokDataset.Bgt;
					if (selectedDataset.GetValueOrDefault() == pdokDataset && selectedDataset.HasValue)
					{
						return !UseBgtBackgroundMap;
					}
					return false;
				}
			}
			return true;
		}
	}

	public bool IncludeLabelsOnDrawing { get; set; }

	/// <summary>
	/// Holds every defined ZoomFactor value; MinimumZoomFactor and MaximumZoomFactor are computed
	/// from it.
	/// </summary>
	public IEnumerable<ZoomFactor> ZoomFactors { get; set; }

	public int ZoomFactorValue
	{
		get
		{
			// Integer view of ZoomFactor for controls bound to numbers; setting it goes through
			// the ZoomFactor setter and so refreshes the tiles.
			return (int)ZoomFactor;
		}
		set
		{
			ZoomFactor = (ZoomFactor)value;
		}
	}

	public ZoomFactor ZoomFactor
	{
		get
		{
			return _zoomFactor;
		}
		set
		{
			_zoomFactor = value;
			NotifyPropertyChanged("ZoomFactor");
			// Requests the tiles for the new zoom level without waiting for them. The tile display
			// updates when the request completes.
			_ = UpdatePhotoTiles();
		}
	}

	public int MinimumZoomFactor => ZoomFactors.Min((ZoomFactor f) => (int)f);

	public int MaximumZoomFactor => ZoomFactors.Max((ZoomFactor f) => (int)f);

	public IExpanderGroup ContentGroups { get; }

	public IEnumerable<PdokDataset> Datasets { get; }

	public bool CanStart
	{
		get
		{
			// CheckAreaSelection also updates CannotStartMessage as a side effect, so reading
			// CanStart refreshes the message shown with it.
			if (CheckAreaSelection())
			{
				// An area is not required here: SendRequest prompts for one if none exists.
				return SelectedDataset.HasValue;
			}
			return false;
		}
	}

	public string? CannotStartMessage
	{
		get
		{
			return _cannotStartMessage;
		}
		private set
		{
			_cannotStartMessage = value;
			NotifyPropertiesChanged("CannotStartMessage");
		}
	}

	public string? PdokStatusUrl
	{
		get
		{
			return _pdokStatusUrl;
		}
		private set
		{
			_pdokStatusUrl = value;
			NotifyPropertiesChanged("PdokStatusUrl");
		}
	}

	public IEnumerable<AerialPhotoVersion>? AerialPhotoYears
	{
		get
		{
			// Infrared photos use the list without Ortho2021, filled in LoadAerialPhotoYears.
			if (!UseInfraRed)
			{
				return _aerialPhotoVersions;
			}
			return _infraredPhotoVersions;
		}
	}

	public AerialPhotoVersion AerialPhotoYear
	{
		get
		{
			// Persisted in settings, so the last year chosen is kept between uses; -1 is returned
			// when none is stored.
			return _pdokSettings.AerialPhotoYearLastSelected.GetValueOrDefault((AerialPhotoVersion)(-1));
		}
		set
		{
			_pdokSettings.AerialPhotoYearLastSelected = value;
			NotifyPropertiesChanged("AerialPhotoYear");
		}
	}

	public bool IsSelectingArea
	{
		get
		{
			return _isSelectingArea;
		}
		set
		{
			_isSelectingArea = value;
			NotifyPropertiesChanged("IsSelectingArea");
		}
	}

	/// <summary>
	/// Raised only after the service reports that a request started.
	/// </summary>
	public event Action? DownloadStarted;

	/// <summary>
	/// Private so that callers go through Create, which awaits the theme and year loads that the
	/// constructor cannot.
	/// </summary>
	private PdokViewModel(IDocumentManager documentManager, ISelectionHandler selectionHandler, IDialogManager dialogManager, IViewModelFactory viewModelFactory, IPdokService pdokService, IMapViewModel mapViewModel, INapHeightsViewModel napHeightsViewModel, GeneralSettings generalSettings, PdokSettings pdokSettings, IMessageHandler errorHandler, ILanguageResourceManager languageResourceManager, ITelemetryClient telemetryClient)
	{
		_documentManager = documentManager;
		_selectionHandler = selectionHandler;
		_dialogManager = dialogManager;
		_viewModelFactory = viewModelFactory;
		_pdokService = pdokService;
		_generalSettings = generalSettings;
		_pdokSettings = pdokSettings;
		_errorHandler = errorHandler;
		_languageResourceManager = languageResourceManager;
		_telemetryClient = telemetryClient;
		CommandSendRequest = new RelayCommand(async delegate
		{
			await SendRequest();
		});
		CommandSelectFeatureTypes = new RelayCommand(delegate
		{
			SelectThemesFeatureTypes();
		});
		// A different document may be unsaved, so the start condition is evaluated again.
		_documentManager.ActiveDocumentChanged += delegate
		{
			NotifyPropertiesChanged("CanStart");
		};
		// Selecting exactly one polyline in the drawing makes it the area; see UpdateSelection.
		_documentManager.ElementSelectionChanged += async delegate(object s, IEnumerable<IEntity> e)
		{
			await UpdateSelection(e);
		};
		Datasets = Enum.GetValues(typeof(PdokDataset)).Cast<PdokDataset>();
		ZoomFactors = Enum.GetValues(typeof(ZoomFactor)).Cast<ZoomFactor>();
		// Set on the field so that no tile request is sent before an area exists.
		_zoomFactor = ZoomFactor.Standard;
		MapViewModel = mapViewModel;
		NapHeightsViewModel = napHeightsViewModel;
		// Each expander writes its open state back to settings when toggled, so the layout is
		// restored next time.
		ContentGroups = new ExpanderGroup(new ExpanderGroupItem(_pdokSettings.OpenExpander_PdokTopography.GetValueOrDefault(), "Topography", delegate(bool b)
		{
			_pdokSettings.OpenExpander_PdokTopography = b;
		}), new ExpanderGroupItem(_pdokSettings.OpenExpander_NapOptions.GetValueOrDefault(), "Nap", delegate(bool b)
		{
			_pdokSettings.OpenExpander_NapOptions = b;
		}));
		generalSettings.LanguageChanged += delegate
		{
			// Reloading after a language change takes the RefreshList path in each loader,
			// updating display names while keeping the user's selection.
			Task.Run(LoadThemes);
		};
	}

	public static async Task<PdokViewModel> Create(IDocumentManager documentManager, ISelectionHandler selectionHandler, IDialogManager dialogManager, IViewModelFactory viewModelFactory, IPdokService pdokService, IMapViewModel mapViewModel, INapHeightsViewModel napHeightsViewModel, GeneralSettings generalSettings, PdokSettings pdokSettings, IMessageHandler errorHandler, ILanguageResourceManager languageResourceManager, ITelemetryClient telemetryClient)
	{
		PdokViewModel viewModel = new PdokViewModel(documentManager, selectionHandler, dialogManager, viewModelFactory, pdokService, mapViewModel, napHeightsViewModel, generalSettings, pdokSettings, errorHandler, languageResourceManager, telemetryClient);
		// Themes load before years; both are awaited so that the lists are populated when the view
		// model is returned.
		await viewModel.LoadThemes();
		await viewModel.LoadAerialPhotoYears();
		return viewModel;
	}

	private async Task SendRequest()
	{
		// HasMapSelection runs first, so a polygon drawn on the map is inserted even when a
		// polyline area already exists.
		bool hasArea = await HasMapSelection() || SelectedArea != null;
		if (!hasArea)
		{
			hasArea = await ChooseArea();
		}
		// The check runs again because an area chosen just now may be too large, or the document
		// may be unsaved.
		if (!hasArea || !CheckAreaSelection())
		{
			return;
		}
		PdokDataset? selectedDataset = SelectedDataset;
		// The topic is used only in the success message; the request itself is chosen by the
		// switch below.
		string topic;
		if (selectedDataset == PdokDataset.Bgt)
		{
			topic = Resource.GetTranslatedValueByKey("Pdok_Bgt");
		}
		else if (selectedDataset == PdokDataset.Brk)
		{
			topic = Resource.GetTranslatedValueByKey("Pdok_Brk");
		}
		else if (selectedDataset == PdokDataset.Gwsw)
		{
			topic = Resource.GetTranslatedValueByKey("Pdok_Gwsw");
		}
		else if (selectedDataset == PdokDataset.Aerial && !UseInfraRed)
		{
			topic = Resource.GetTranslatedValueByKey("Notifications_JobName_Luchtfoto14");
		}
		else if (selectedDataset == PdokDataset.Aerial && UseInfraRed)
		{
			topic = Resource.GetTranslatedValueByKey("Notifications_JobName_InfraRed");
		}
		else
		{
			topic = string.Empty;
		}
		bool isStarted = false;
		switch (selectedDataset)
		{
		case PdokDataset.Bgt:
			_telemetryClient.TrackEvent(_telemetryEventName, CreateTelemetryProperties(), CreateTelemetryMetrics());
			// In background map mode the BGT request is made of aerial tiles at a fixed level 14,
			// not at the user's zoom factor.
			if (UseBgtBackgroundMap)
			{
				SelectedPhotoTiles = await _pdokService.PostAerialPhotoTilesRequest(SelectedArea.GetCoordinatesInMeters(_documentManager.ActiveDocument.Units), 14, AerialPhotoYear);
				isStarted = await _pdokService.SendBgtMapRequest(SelectedPhotoTiles, 14, AerialPhotoYear, SelectedArea.HandleDisplay, SelectedArea.Handle);
			}
			else
			{
				// Only the keys of checked themes are sent, along with the user's overrides from
				// settings.
				isStarted = await _pdokService.SendBgtRequest(SelectedArea.GetCoordinatesInMeters(_documentManager.ActiveDocument.Units), from i in BgtThemes
					where i.IsSelected
					select i.Item.Key.ToString(), UseTesselation, SelectedArea.HandleDisplay, SelectedArea.Handle, _pdokSettings.BgtOverrides);
			}
			break;
		case PdokDataset.Brk:
			_telemetryClient.TrackEvent(_telemetryEventName, CreateTelemetryProperties(), CreateTelemetryMetrics());
			isStarted = await _pdokService.SendBrkRequest(SelectedArea.GetCoordinatesInMeters(_documentManager.ActiveDocument.Units), from i in BrkThemes
				where i.IsSelected
				select i.Item.Key.ToString(), IncludeLabelsOnDrawing, SelectedArea.HandleDisplay, SelectedArea.Handle, _pdokSettings.BrkOverrides);
			break;
		case PdokDataset.Gwsw:
			_telemetryClient.TrackEvent(_telemetryEventName, CreateTelemetryProperties(), CreateTelemetryMetrics());
			isStarted = await _pdokService.SendGwswRequest(SelectedArea.GetCoordinatesInMeters(_documentManager.ActiveDocument.Units), from i in GwswThemes
				where i.IsSelected
				select i.Item.Key.ToString(), SelectedArea.HandleDisplay, SelectedArea.Handle);
			break;
		case PdokDataset.Aerial:
			// Tiles are recomputed for the current zoom and year before telemetry is sent, so its
			// tile count metric matches what is requested.
			SelectedPhotoTiles = await _pdokService.PostAerialPhotoTilesRequest(SelectedArea.GetCoordinatesInMeters(_documentManager.ActiveDocument.Units), ZoomFactorValue, AerialPhotoYear);
			_telemetryClient.TrackEvent(_telemetryEventName, CreateTelemetryProperties(), CreateTelemetryMetrics());
			if (UseInfraRed)
			{
				isStarted = await _pdokService.SendInfraredPhotoRequest(SelectedPhotoTiles, ZoomFactorValue, AerialPhotoYear, SelectedArea.HandleDisplay, SelectedArea.Handle);
			}
			else
			{
				isStarted = await _pdokService.SendAerialPhotoRequest(SelectedPhotoTiles, ZoomFactorValue, AerialPhotoYear, SelectedArea.HandleDisplay, SelectedArea.Handle);
			}
			break;
		}
		// When no dataset is selected no case matches, isStarted stays false and the failure
		// message is shown.
		if (isStarted)
		{
			_documentManager.ActiveDocument.ShowBubbleMessage(Resource.GetTranslatedValueByKey("Notifications_ProcessStarted_Caption"), string.Format(Resource.GetTranslatedValueByKey("Notifications_ProcessStarted_Message"), topic), haveYellowBackground: false);
			this.DownloadStarted?.Invoke();
		}
		else
		{
			_errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "Pdok_RequestFailed");
		}
	}

	private async Task<bool> HasMapSelection()
	{
		// At least three points are needed to form a polygon; anything shorter is treated as no
		// map selection.
		if (MapViewModel.SelectedPolygon != null && MapViewModel.SelectedPolygon.Count() >= 3)
		{
			await MapViewModel.InsertSelection();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false when the prompt yields no polyline; SelectedArea is then null and selection
	/// mode has already ended through its setter.
	/// </summary>
	private async Task<bool> ChooseArea()
	{
		IsSelectingArea = true;
		SelectedArea = _selectionHandler.SelectEntity<IPolyline>(Resource.GetTranslatedValueByKey("PromptMessages_SelectPolyline"), Resource.GetTranslatedValueByKey("PromptMessages_InvalidSelection_Polyline"), DBObjectOpenMode.ForRead);
		if (SelectedArea != null)
		{
			// Tiles are requested right away so the tile range display shows the new area.
			SelectedPhotoTiles = await _pdokService.PostAerialPhotoTilesRequest(SelectedArea.GetCoordinatesInMeters(_documentManager.ActiveDocument.Units), ZoomFactorValue, AerialPhotoYear);
			IsSelectingArea = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Loads run one after another; each replaces or refreshes its own list only.
	/// </summary>
	private async Task LoadThemes()
	{
		await LoadBgtThemes();
		await LoadBrkThemes();
		await LoadGwswThemes();
	}

	private async Task LoadBgtThemes()
	{
		IEnumerable<IPdokTheme> bgtList = await _pdokService.GetFeatureTypes("Bgt");
		// With no saved selection, every theme starts checked and all keys are saved, so the next
		// load restores from settings.
		if (!_pdokSettings.BgtThemesPreviousSelection.Any())
		{
			BgtThemes = SelectableItem<IPdokTheme>.CreateSelectionList(bgtList, true);
			_pdokSettings.BgtThemesPreviousSelection = bgtList.Select((IPdokTheme x) => x.Key);
		}
		else if (BgtThemes == null || !BgtThemes.Any())
		{
			BgtThemes = InitializeSelectableThemesList(bgtList, _pdokSettings.BgtThemesPreviousSelection);
		}
		else
		{
			// When the list is already loaded, only display names change and current checkmarks
			// are kept.
			RefreshList(bgtList, BgtThemes);
		}
	}

	private async Task LoadBrkThemes()
	{
		IEnumerable<IPdokTheme> brkList = await _pdokService.GetFeatureTypes("Brk");
		if (!_pdokSettings.BrkThemesPreviousSelection.Any())
		{
			BrkThemes = SelectableItem<IPdokTheme>.CreateSelectionList(brkList, true);
			_pdokSettings.BrkThemesPreviousSelection = brkList.Select((IPdokTheme x) => x.Key);
		}
		else if (BrkThemes == null || !BrkThemes.Any())
		{
			BrkThemes = InitializeSelectableThemesList(brkList, _pdokSettings.BrkThemesPreviousSelection);
		}
		else
		{
			RefreshList(brkList, BrkThemes);
		}
	}

	private async Task LoadGwswThemes()
	{
		IEnumerable<IPdokTheme> gwswList = await _pdokService.GetFeatureTypes("Gwsw");
		if (!_pdokSettings.GwswThemesPreviousSelection.Any())
		{
			GwswThemes = SelectableItem<IPdokTheme>.CreateSelectionList(gwswList, true);
			_pdokSettings.GwswThemesPreviousSelection = gwswList.Select((IPdokTheme x) => x.Key);
		}
		else if (GwswThemes == null || !GwswThemes.Any())
		{
			GwswThemes = InitializeSelectableThemesList(gwswList, _pdokSettings.GwswThemesPreviousSelection);
		}
		else
		{
			RefreshList(gwswList, GwswThemes);
		}
	}

	private IEnumerable<SelectableItem<IPdokTheme>> InitializeSelectableThemesList(IEnumerable<IPdokTheme> sourceList, IEnumerable<string> previousSelection)
	{
		// A theme is checked when its key is in the saved keys; saved keys that no longer exist in
		// the source list are ignored.
		return SelectableItem<IPdokTheme>.CreateSelectionList(sourceList, (IPdokTheme t) => previousSelection.Contains(t.Key));
	}

	private void RefreshList(IEnumerable<IPdokTheme> sourceList, IEnumerable<SelectableItem<IPdokTheme>> currentlyLoaded)
	{
		// Only themes already in the list are updated; themes new in sourceList are not added, and
		// themes missing from it keep their old name.
		foreach (SelectableItem<IPdokTheme> selectableTheme in currentlyLoaded)
		{
			IPdokTheme pdokTheme = sourceList.FirstOrDefault((IPdokTheme x) => x.Key == selectableTheme.Item.Key);
			if (pdokTheme != null)
			{
				selectableTheme.Item.DisplayName = pdokTheme.DisplayName;
			}
		}
	}

	private async Task LoadAerialPhotoYears()
	{
		_aerialPhotoVersions = await _pdokService.GetAerialPhotoYears();
		// Infrared photos offer every year except Ortho2021; the UseInfraRed setter keeps the
		// chosen year consistent with this.
		_infraredPhotoVersions = _aerialPhotoVersions.Where((AerialPhotoVersion v) => v != AerialPhotoVersion.Ortho2021);
	}

	private void SelectThemesFeatureTypes()
	{
		IEnumerable<SelectableItem<IPdokTheme>> themesCollection;
		PdokDataset? selectedDataset = SelectedDataset;
		PdokDataset pdokDataset = PdokDataset.Bgt;
		IEnumerable<SelectableItem<IPdokTheme>> enumerable;
		// Picks the theme list for the current dataset; aerial or no dataset gives null and the
		// dialog is not shown.
		if (!(selectedDataset.GetValueOrDefault() == pdokDataset && selectedDataset.HasValue))
		{
			selectedDataset = SelectedDataset;
			if (selectedDataset.GetValueOrDefault() == PdokDataset.Brk)
			{
				enumerable = BrkThemes;
			}
			else
			{
				selectedDataset = SelectedDataset;
				enumerable = ((selectedDataset.GetValueOrDefault() == PdokDataset.Gwsw) ? GwswThemes : null);
			}
		}
		else
		{
			enumerable = BgtThemes;
		}
		themesCollection = enumerable;
		if (themesCollection == null)
		{
			return;
		}
		// Items are copied so that changes made in the dialog do not affect the current list
		// unless it is confirmed; the copy is sorted by display name.
		List<SelectableItem<IPdokTheme>> sortedList = themesCollection.Select((SelectableItem<IPdokTheme> x) => new SelectableItem<IPdokTheme>(x.Item, x.IsSelected)).OrderBy((SelectableItem<IPdokTheme> x) => x.Item.DisplayName).ToList();
		IPdokThemesViewModel pdokCheckboxTreeViewModel = _viewModelFactory.CreatePdokThemesViewModel(sortedList);
		// A null dialog result is treated the same as cancel.
		if (!_dialogManager.OpenDialog_ChoosePdokThemes(pdokCheckboxTreeViewModel).GetValueOrDefault())
		{
			return;
		}
		// Deferred query over the dialog's themes; it is evaluated when the keys are saved below.
		IEnumerable<IPdokTheme> themes = from i in pdokCheckboxTreeViewModel.Themes
			where i.IsSelected
			select i.Item;
		selectedDataset = SelectedDataset;
		pdokDataset = PdokDataset.Bgt;
		if (selectedDataset.GetValueOrDefault() == pdokDataset && selectedDataset.HasValue)
		{
			// The dialog's list replaces the loaded list, and the checked keys are saved so
			// LoadThemes can restore them.
			BgtThemes = pdokCheckboxTreeViewModel.Themes;
			_pdokSettings.BgtThemesPreviousSelection = themes.Select((IPdokTheme x) => x.Key);
			return;
		}
		selectedDataset = SelectedDataset;
		if (selectedDataset.GetValueOrDefault() == PdokDataset.Brk)
		{
			BrkThemes = pdokCheckboxTreeViewModel.Themes;
			_pdokSettings.BrkThemesPreviousSelection = themes.Select((IPdokTheme x) => x.Key);
			return;
		}
		selectedDataset = SelectedDataset;
		if (selectedDataset.GetValueOrDefault() == PdokDataset.Gwsw)
		{
			GwswThemes = pdokCheckboxTreeViewModel.Themes;
			_pdokSettings.GwswThemesPreviousSelection = themes.Select((IPdokTheme x) => x.Key);
		}
	}

	private async Task UpdateSelection(IEnumerable<IEntity> e)
	{
		// Only a selection of exactly one polyline sets the area; for example, two selected
		// polylines, a circle or an empty selection clears the area and the tiles.
		if (e.Count() == 1 && e.First() is IPolyline selectedPolyline)
		{
			SelectedArea = selectedPolyline;
			await UpdatePhotoTiles();
		}
		else
		{
			SelectedArea = null;
			SelectedPhotoTiles = null;
		}
	}

	private async Task UpdatePhotoTiles()
	{
		if (SelectedArea != null)
		{
			// Without an active document, coordinates are treated as millimeters.
			Units displayUnits = ((_documentManager.ActiveDocument != null) ? _documentManager.ActiveDocument.Units : Units.Millimeters);
			SelectedPhotoTiles = await _pdokService.PostAerialPhotoTilesRequest(SelectedArea.GetCoordinatesInMeters(displayUnits), ZoomFactorValue, AerialPhotoYear);
		}
	}

	private bool CheckAreaSelection()
	{
		if (_documentManager.ActiveDocument != null)
		{
			// An unsaved document blocks starting; the handler re-evaluates CanStart once a save
			// completes.
			if (!_documentManager.IsDocumentSaved())
			{
				CannotStartMessage = _languageResourceManager.GetTranslatedTextValue("Pdok", "CannotStart", "NotSaved");
				_documentManager.ActiveDocument.Database.SaveComplete += Database_SaveComplete;
				return false;
			}
			if (SelectedArea != null)
			{
				PdokDataset? selectedDataset = SelectedDataset;
				// The limit is in the units returned by GetAreaIn and does not apply to aerial
				// photos. The message shows the same limit.
				if (selectedDataset.GetValueOrDefault() != PdokDataset.Aerial && SelectedArea.GetAreaIn(_documentManager.ActiveDocument, Units.Kilometers) > PdokConstants.MaxAreaKm2)
				{
					CannotStartMessage = string.Format(_languageResourceManager.GetTranslatedTextValue("Pdok", "CannotStart", "TooLarge"), PdokConstants.MaxAreaKm2);
					return false;
				}
			}
		}
		// Reached when the document is saved and the area is small enough, when there is no area
		// yet, or when there is no active document; each of these clears the message.
		CannotStartMessage = string.Empty;
		return true;
	}

	/// <summary>
	/// Unsubscribes after the first completed save, so the handler runs once for each subscription.
	/// </summary>
	private void Database_SaveComplete()
	{
		NotifyPropertiesChanged("CanStart");
		_documentManager.ActiveDocument.Database.SaveComplete -= Database_SaveComplete;
	}

	private Dictionary<string, object> CreateTelemetryProperties()
	{
		// Keys and values are fixed strings; options that do not apply to the selected dataset are
		// sent as false or empty, and no dataset gives the fallback type.
		return new Dictionary<string, object>
		{
			["Type"] = ((SelectedDataset == PdokDataset.Bgt) ? "BGT" : ((SelectedDataset == PdokDataset.Brk) ? "BRK" : ((SelectedDataset == PdokDataset.Aerial) ? "Luchtfoto" : ((SelectedDataset == PdokDataset.Gwsw) ? "GWSW" : "Onbekend")))),
			["Met vlakvulling"] = (SelectedDataset == PdokDataset.Bgt && UseTesselation),
			["Alleen achtergrondkaart"] = (SelectedDataset == PdokDataset.Bgt && UseBgtBackgroundMap),
			["Infrarood"] = (SelectedDataset == PdokDataset.Aerial && UseInfraRed),
			["Kwaliteit"] = ((SelectedDataset == PdokDataset.Aerial) ? _zoomFactor.ToString() : string.Empty),
			["Jaargang"] = ((SelectedDataset == PdokDataset.Aerial) ? AerialPhotoYear.ToString() : string.Empty)
		};
	}

	private Dictionary<string, double> CreateTelemetryMetrics()
	{
		// Area in square kilometers, or 0 without an area; tiles are counted only for aerial, and
		// checked themes only for BGT and BRK, so GWSW reports 0.
		return new Dictionary<string, double>
		{
			["Oppervlakte"] = (SelectedArea?.GetAreaIn(_documentManager.ActiveDocument, Units.Kilometers) ?? 0.0),
			["Aantal tegels"] = ((SelectedDataset == PdokDataset.Aerial) ? (SelectedPhotoTiles?.Count() ?? 0) : 0),
			["Aantal onderdelen"] = ((SelectedDataset == PdokDataset.Bgt) ? (BgtThemes?.Where((SelectableItem<IPdokTheme> t) => t.IsSelected)?.Count() ?? 0) : ((SelectedDataset == PdokDataset.Brk) ? (BrkThemes?.Where((SelectableItem<IPdokTheme> t) => t.IsSelected)?.Count() ?? 0) : 0))
		};
	}

	/// <summary>
	/// Maps the dataset and its options to a service state and stores the URL the service returns;
	/// called without being awaited from the setters.
	/// </summary>
	private async Task RefreshStatusUrl()
	{
		PdokDatasetState state;
		PdokDataset? selectedDataset = SelectedDataset;
		// BRK is checked first and maps directly to its own state.
		if (selectedDataset.GetValueOrDefault() == PdokDataset.Brk)
		{
			state = PdokDatasetState.Brk;
		}
		else
		{
			selectedDataset = SelectedDataset;
			PdokDataset pdokDataset = PdokDataset.Bgt;
			// BGT without the background map gives Bgt, and BGT with it gives BgtMap. No dataset,
			// or any case not matched, falls back to Brk.
			if (!(selectedDataset.GetValueOrDefault() == pdokDataset && selectedDataset.HasValue) || UseBgtBackgroundMap)
			{
				selectedDataset = SelectedDataset;
				pdokDataset = PdokDataset.Bgt;
				if (!(selectedDataset.GetValueOrDefault() == pdokDataset && selectedDataset.HasValue) || !UseBgtBackgroundMap)
				{
					selectedDataset = SelectedDataset;
					if (selectedDataset.GetValueOrDefault() == PdokDataset.Gwsw)
					{
						state = PdokDatasetState.Gwsw;
					}
					else
					{
						selectedDataset = SelectedDataset;
						// Aerial maps to Aerial without infrared and to Infrared with it;
						// everything else that reaches here falls back to Brk.
						if (selectedDataset.GetValueOrDefault() != PdokDataset.Aerial || UseInfraRed)
						{
							selectedDataset = SelectedDataset;
							state = ((selectedDataset.GetValueOrDefault() == PdokDataset.Aerial && UseInfraRed) ? PdokDatasetState.Infrared : PdokDatasetState.Brk);
						}
						else
						{
							state = PdokDatasetState.Aerial;
						}
					}
				}
				else
				{
					state = PdokDatasetState.BgtMap;
				}
			}
			else
			{
				state = PdokDatasetState.Bgt;
			}
		}
		PdokStatusUrl = await _pdokService.GetPdokStateUrl(state);
	}
}
