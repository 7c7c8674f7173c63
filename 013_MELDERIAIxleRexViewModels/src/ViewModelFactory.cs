/*
 * Creates the add-in's view models from the loaded settings and the service factory. It passes
 * itself into most of them so they can create their own child view models. The NLCS settings view
 * model is built lazily once and then reused. The service properties call the factory again on
 * every access, so whether a service instance is reused is up to the factory.
 * `CreateIxleRexViewModel` wires the main tabs in dependency order, awaiting each async `Create`,
 * and returns the top-level view model with the info command attached.
 */
using System.Net;
using System.Windows.Input;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Interfaces;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using MELDERIA.IxleRex.ViewModels.Analysis;
using MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;
using MELDERIA.IxleRex.ViewModels.Buildings3D;
using MELDERIA.IxleRex.ViewModels.Common;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Klic;
using MELDERIA.IxleRex.ViewModels.Nlcs;
using MELDERIA.IxleRex.ViewModels.Nlcs.Selectors;
using MELDERIA.IxleRex.ViewModels.Notifications;
using MELDERIA.IxleRex.ViewModels.Pdok;
using MELDERIA.IxleRex.ViewModels.Settings;
using MELDERIA.IxleRex.ViewModels.Settings.Nlcs;
using MELDERIA.IxleRex.ViewModels.Tools;
using MELDERIA.IxleRex.ViewModels.Users;
using MELDERIA.IxleRex.ViewModels.Utils;

namespace MELDERIA.IxleRex.ViewModels;

/// <summary>
/// Builds every view model of the add-in with the services of the service factory and the loaded
/// settings. The NLCS settings view model is shared, so the panel, its selectors, the browser and
/// the settings dialog follow one status, discipline and aspect.
/// </summary>
public class ViewModelFactory : IViewModelFactory
{
    private readonly IDocumentManager _documentManager;
    private readonly IxleRexSettings _settings;
    private readonly IServiceFactory _serviceFactory;
    private readonly IDialogManager _dialogManager;
    private readonly ILanguageResourceManager _languageResourceManager;
    private readonly IImageUtils _imageUtils;
    private readonly ITelemetryClient _telemetryClient;
    private readonly AppEnvironment _environment;
    /// <summary>
    /// Reads `MessageHandler.Instance` on every access rather than storing it.
    /// </summary>
    private static IMessageHandler MessageHandlerInstance => MessageHandler.Instance;
    /// <summary>
    /// Null until `NlcsSettingsViewModel` is first read.
    /// </summary>
    private INlcsSettingsViewModel _nlcsSettingsViewModel;

    public ViewModelFactory(IDocumentManager documentManager, IxleRexSettings settings, IServiceFactory serviceFactory,
        IDialogManager dialogManager, ILanguageResourceManager languageResourceManager, IImageUtils imageUtils,
        ITelemetryClient telemetryClient, AppEnvironment environment)
    {
        _documentManager = documentManager;
        _settings = settings;
        _serviceFactory = serviceFactory;
        _dialogManager = dialogManager;
        _languageResourceManager = languageResourceManager;
        _imageUtils = imageUtils;
        _telemetryClient = telemetryClient;
        _environment = environment;
    }

    /// <summary>
    /// Created on first access from the general and NLCS settings. Every later call returns the
    /// same object, which is what keeps all NLCS views on one shared status.
    /// </summary>
    private INlcsSettingsViewModel NlcsSettingsViewModel =>
        _nlcsSettingsViewModel ??= new NlcsSettingsViewModel(_settings.GeneralSettings, _settings.NlcsSettings);

    /// <summary>
    /// Each access asks the service factory again; this class keeps no reference to the returned
    /// service.
    /// </summary>
    private INlcsService NlcsService => _serviceFactory.GetCreateNlcsService();

    private ICustomLibraryService CustomLibraryService =>
        _serviceFactory.GetCreateCustomLibraryService(MessageHandlerInstance, _imageUtils, _settings.LibrarySettings);

    /// <summary>
    /// Passes the general settings on every call, so all callers of `DrawHandler` get a handler
    /// built with the same settings object.
    /// </summary>
    private IDrawHandler DrawHandler => _serviceFactory.GetCreateDrawHandler(_settings.GeneralSettings);

    private IMappingService MappingService => _serviceFactory.GetCreateMappingService(_settings.PdokSettings);

    public async Task<IIxleRexViewModel> CreateIxleRexViewModel(ISelectionHandler selectionHandler, ICommand commandOpenInfo)
    {
        var generalSettings = _settings.GeneralSettings;
        var nlcsSettings = _settings.NlcsSettings;
        var pdokSettings = _settings.PdokSettings;
        // Fetched once and handed to both the NAP heights and the PDOK view models.
        var pdokService = _serviceFactory.GetCreatePdokService(pdokSettings);

        // The three selectors are built first because `NlcsViewModel.Create` takes them. Each
        // receives this factory and the shared NLCS settings view model.
        var layerSelector = new NlcsLayerSelector(_documentManager, _dialogManager, _languageResourceManager, selectionHandler, this,
            NlcsService, CustomLibraryService, NlcsSettingsViewModel, nlcsSettings);
        var symbolSelector = new NlcsSymbolSelector(_documentManager, _dialogManager, _languageResourceManager, selectionHandler, this,
            NlcsService, CustomLibraryService, NlcsSettingsViewModel, generalSettings, nlcsSettings);
        var hatchingSelector = new NlcsHatchingSelector(_documentManager, _dialogManager, _languageResourceManager, selectionHandler, this,
            NlcsService, CustomLibraryService, NlcsSettingsViewModel, nlcsSettings);
        // Awaited, so later tabs are created only after the NLCS view model has finished
        // initialising.
        var nlcsViewModel = await NlcsViewModel.Create(_dialogManager, _documentManager, this, NlcsSettingsViewModel, NlcsService,
            CustomLibraryService, selectionHandler, layerSelector, symbolSelector, hatchingSelector, generalSettings, nlcsSettings);

        // The SignalR service serves as the notification service. `NotificationViewModel` captures
        // `SynchronizationContext.Current` in its constructor, so it captures whatever context
        // this method resumed on after the previous await.
        var notificationViewModel = new NotificationViewModel(this, _serviceFactory.GetCreateSignalRService(), DrawHandler,
            _serviceFactory.GetCreateAerialPhotoService(MessageHandlerInstance, pdokSettings),
            _serviceFactory.GetCreateBuilding3DService(_settings.Buildings3DSettings), _dialogManager);

        // The PDOK tab and its NAP heights share one map; the 3D BAG tab has its own.
        var pdokMap = CreateMapViewModel();
        // Created before the PDOK view model because `PdokViewModel.Create` receives it.
        var napHeightsViewModel = await NapHeightsViewModel.Create(_documentManager, pdokService, pdokMap, _serviceFactory.GetCreateNapService(),
            selectionHandler, DrawHandler, generalSettings, pdokSettings, MessageHandlerInstance, _languageResourceManager);
        var pdokViewModel = await PdokViewModel.Create(_documentManager, selectionHandler, _dialogManager, this, pdokService, pdokMap,
            napHeightsViewModel, generalSettings, pdokSettings, MessageHandlerInstance, _languageResourceManager, _telemetryClient);

        // This second `CreateMapViewModel` call gives the 3D BAG tab its own map instance.
        var buildings3DViewModel = new Buildings3DViewModel(_documentManager, selectionHandler,
            _serviceFactory.GetCreateBuilding3DService(_settings.Buildings3DSettings), CreateMapViewModel(), MessageHandlerInstance,
            _languageResourceManager, _telemetryClient);

        var analysisViewModel = new AnalysisViewModel(_serviceFactory.GetCreateAnalysisService(MessageHandlerInstance),
            _serviceFactory.GetCreateCheckerService(MessageHandlerInstance), _dialogManager, _documentManager, selectionHandler, this,
            generalSettings, _settings.TableSettings, _settings.CheckerSettings, MessageHandlerInstance);

        var klicViewModel = new KlicViewModel(_documentManager,
            _serviceFactory.GetCreateKlicService(generalSettings, _settings.KlicSettings, pdokSettings), _dialogManager,
            _settings.KlicSettings, MessageHandlerInstance);

        var toolsViewModel = new ToolsViewModel(_serviceFactory.GetCreateTaludService(MessageHandlerInstance, nlcsSettings, _settings.TaludSettings),
            NlcsSettingsViewModel, _settings.TaludSettings);

        // `CommandOpenInfo` is assigned in the object initializer, after the constructor has run.
        return new IxleRexViewModel(_documentManager, nlcsViewModel, notificationViewModel, pdokViewModel, buildings3DViewModel,
            analysisViewModel, klicViewModel, toolsViewModel, generalSettings, _environment, _serviceFactory.GetCreateUserService(),
            _languageResourceManager)
        {
            CommandOpenInfo = commandOpenInfo
        };
    }

    public async Task<IInfoViewModel> CreateInfoViewModel(IUpdateSoftwareHelper updateSoftwareHelper, string productName,
        string copyright, string companyName)
    {
        // Creates a new `UserInfo` and a new `ProcessHandler` on each call.
        return await InfoViewModel.Create(updateSoftwareHelper, new UserInfo(_serviceFactory.GetCreateUserService(), _languageResourceManager),
            _documentManager, MessageHandlerInstance, new ProcessHandler(), _serviceFactory.GetCreateVersionService(), productName, copyright, companyName);
    }

    public async Task<ISettingsViewModel> CreateSettingsViewModel()
    {
        // The two mapping view models are awaited first because the KLIC and PDOK settings view
        // models take them as constructor arguments.
        var klicMappings = await KlicMappingsViewModel.Create(_documentManager, this, MappingService, _settings.KlicSettings);
        var pdokMappings = await PdokMappingsViewModel.Create(_documentManager, this, MappingService, _dialogManager, _settings.PdokSettings);

        return new SettingsViewModel(_settings,
            new GeneralSettingsViewModel(_settings.GeneralSettings),
            new KlicSettingsViewModel(_documentManager, _settings.KlicSettings, klicMappings),
            new LibrarySettingsViewModel(_dialogManager, _languageResourceManager, _settings.LibrarySettings),
            NlcsSettingsViewModel,
            new PdokSettingsViewModel(_settings.PdokSettings, pdokMappings),
            new TableSettingsViewModel(_documentManager, _settings.TableSettings),
            new Buildings3DSettingsViewModel(_documentManager, _settings.Buildings3DSettings),
            MessageHandlerInstance);
    }

    /// <summary>
    /// Each call returns a new map; callers share one only by passing the same instance along.
    /// </summary>
    public IMapViewModel CreateMapViewModel() => new MapViewModel(_documentManager, DrawHandler, NlcsService, MessageHandlerInstance);

    public IPdokThemesViewModel CreatePdokThemesViewModel(List<SelectableItem<IPdokTheme>> themes) => new PdokThemesViewModel(themes);

    /// <summary>
    /// The layer browser, or the insert browser for symbols or hatchings.
    /// </summary>
    public async Task<INlcsBrowserViewModel> GetCreateNlcsBrowserViewModel(NlcsObjectBrowserType browserType)
    {
        // Every browser type other than Layer, such as symbols or hatchings, gets the insert
        // browser.
        if (browserType != NlcsObjectBrowserType.Layer)
        {
            return await NlcsInsertBrowserViewModel.Create(NlcsService, CustomLibraryService, _dialogManager, this, NlcsSettingsViewModel,
                browserType, MessageHandlerInstance, _languageResourceManager);
        }

        return await NlcsObjectBrowserViewModel.Create(NlcsService, CustomLibraryService, _dialogManager, this, NlcsSettingsViewModel,
            MessageHandlerInstance, _languageResourceManager);
    }

    public ISelectableNlcsItem CreateSelectableNlcsItem(int nlcsId, ILayerProperties layer, string mainGroup, NlcsObjectBrowserType type,
        bool isCustomLayer, bool isCustomInsert, INlcsInsert insert = null)
    {
        // Each item gets its own `ImageHelper` backed by a new `WebClient`.
        return new SelectableNlcsItem(NlcsService, CustomLibraryService, NlcsSettingsViewModel, nlcsId, layer, mainGroup, type,
            isCustomLayer, isCustomInsert, new ImageHelper(new WebClient()), insert);
    }

    public IStyleSettingsViewModel CreateNlcsTextSettingsViewModel() =>
        new NlcsTextSettingsViewModel(_settings.NlcsSettings, _languageResourceManager);

    public IStyleSettingsViewModel CreateNlcsDimensionSettingsViewModel() =>
        new NlcsDimensionSettingsViewModel(_settings.NlcsSettings, _languageResourceManager);

    public IStyleSettingsViewModel CreateNlcsMultileaderSettingsViewModel() =>
        new NlcsMultileaderSettingsViewModel(_settings.NlcsSettings, _languageResourceManager);

    public IEditBgtMappingViewModel CreateEditBgtMappingViewModel(IBgtMapping mapping, PdokOverride pdokOverride) =>
        new EditBgtMappingViewModel(_documentManager, mapping, pdokOverride);

    public IEditBrkMappingViewModel CreateEditBrkMappingViewModel(IBrkMapping mapping, PdokOverride pdokOverride) =>
        new EditBrkMappingViewModel(_documentManager, mapping, pdokOverride);

    /// <summary>
    /// Copies the group's key, count, totals and type into the result view model at creation time.
    /// </summary>
    public IAnalysisResultViewModel CreateAnalysisResultViewModel(long imageBlockHandle, IModelItemGroup modelItemGroup) =>
        new AnalysisResultViewModel(imageBlockHandle, modelItemGroup.Key, modelItemGroup.Count, modelItemGroup.TotalLength,
            modelItemGroup.TotalArea, modelItemGroup.Type, _languageResourceManager);

    /// <summary>
    /// The mapping's key is shown as its description; the line weight in millimetres becomes the
    /// LineWeight member worth a hundred times as much.
    /// </summary>
    public IKlicMappingViewModel CreateKlicMappingViewModel(IKlicLayerMapping mapping, bool isModified) =>
        new KlicMappingViewModel(_documentManager, mapping.Key, mapping.Code, mapping.Color,
            (LineWeight)(int)Math.Round(mapping.LineWeight * 100), mapping.LineType, isModified);

    public ICheckReportLayerItemViewModel CreateCheckReportLayerItemViewModel(ICheckedLayerItem checkedLayerItem) =>
        new CheckReportLayerItemViewModel(checkedLayerItem);

    public ICheckReportObjectItemViewModel CreateCheckReportObjectItemViewModel(ICheckedObjectItem checkedObjectItem) =>
        new CheckReportObjectItemViewModel(_documentManager, checkedObjectItem);

    public ICheckReportStyleItemViewModel CreateCheckReportStyleItemViewModel(ICheckedStyleItem checkedStyleItem) =>
        new CheckReportStyleItemViewModel(checkedStyleItem);

    public ICheckReportDetailsViewModel CreateCheckReportDetailsViewModel(ICheckReport checkReport) =>
        new CheckReportDetailsViewModel(_documentManager, _dialogManager, this, _serviceFactory.GetCreateCheckerService(MessageHandlerInstance),
            checkReport, _languageResourceManager, _settings.CheckerSettings);

    public ICheckReportSummaryViewModel CreateCheckReportSummaryViewModel(ICheckReport checkReport) =>
        new CheckReportSummaryViewModel(_documentManager, _dialogManager, this, _serviceFactory.GetCreateAnalysisService(MessageHandlerInstance),
            checkReport, _settings.GeneralSettings, _settings.TableSettings, MessageHandlerInstance);

    public IQuantitiesResultsViewModel CreateQuantitiesResultsViewModel(IEnumerable<IAnalysisResultViewModel> pointBased,
        IEnumerable<IAnalysisResultViewModel> lineBased, IEnumerable<IAnalysisResultViewModel> areaBased) =>
        new QuantitiesResultsViewModel(_documentManager, _serviceFactory.GetCreateAnalysisService(MessageHandlerInstance), _dialogManager,
            _languageResourceManager, pointBased, lineBased, areaBased, _settings.GeneralSettings, _settings.TableSettings);

    public ILegendViewModel CreateLegendViewModel(IEnumerable<IAnalysisResultViewModel> lines,
        IEnumerable<IAnalysisResultViewModel> hatches, IEnumerable<IAnalysisResultViewModel> symbols) =>
        new LegendViewModel(_documentManager, _serviceFactory.GetCreateAnalysisService(MessageHandlerInstance), _dialogManager,
            _languageResourceManager, lines, hatches, symbols, _settings.GeneralSettings, _settings.TableSettings);

    public ICustomLayerViewModel CreateCustomLibraryObjectViewModel(INlcsService nlcsService, ICustomLibraryObject customObject,
        bool isNew, bool isReadOnly, bool canEnableForSymbols, bool canEnableForHatchings) =>
        new CustomLayerViewModel(nlcsService, customObject, _languageResourceManager, this, isNew, isReadOnly,
            canEnableForSymbols, canEnableForHatchings);

    public INlcsAttributesViewModel CreateNlcsAttributesViewModel(INlcsAttributes nlcsAttributes) =>
        new NlcsAttributesViewModel(_documentManager, nlcsAttributes);

    /// <summary>
    /// The block image is rendered immediately at the requested width and height and stored in the
    /// preview.
    /// </summary>
    public IBlockPreview CreateBlockPreview(IDatabase database, long handle, string name, int height, int width) =>
        new BlockPreview(handle, name, _imageUtils.GetBlockImage(database, handle, width, height));

    public ICustomInsertViewModel CreateCustomSymbolViewModel(ICustomLibraryService customLibraryService, INlcsService nlcsService,
        ICustomInsert customSymbol, bool isNew, bool isReadOnly) =>
        new CustomSymbolViewModel(customLibraryService, nlcsService, _documentManager, _dialogManager, _imageUtils,
            _languageResourceManager, this, customSymbol, isNew, isReadOnly);

    public ICustomInsertViewModel CreateCustomHatchingViewModel(ICustomLibraryService customLibraryService, INlcsService nlcsService,
        ICustomInsert customSymbol, bool isNew, bool isReadOnly) =>
        new CustomHatchingViewModel(customLibraryService, nlcsService, _documentManager, _dialogManager, _imageUtils,
            _languageResourceManager, this, customSymbol, isNew, isReadOnly);

    public Task<INlcsItemOptions> GenerateNlcsItemOptions(INlcsService nlcsService, INlcsRecord nlcsRecord,
        NlcsObjectBrowserType browserType) => NlcsItemOptions.GenerateOptions(nlcsService, nlcsRecord, browserType);

    public Task<INlcsItemOptions> GenerateNlcsItemOptions(INlcsService nlcsService, ICustomLibraryObject customLibraryObject,
        NlcsObjectBrowserType browserType) => NlcsItemOptions.GenerateOptions(nlcsService, customLibraryObject, browserType);

    public async Task<INlcsItemGroupViewModel> CreateNlcsItemGroupViewModel(ICustomLibraryService customLibraryService,
        INlcsService nlcsService, INlcsItemViewModel parent, NlcsObjectBrowserType browserType, bool isTopGroup)
    {
        var group = new NlcsItemGroupViewModel(customLibraryService, nlcsService, parent, browserType, isTopGroup);
        // The group is refreshed before it is returned, so callers receive it already filled.
        await group.Refresh();
        return group;
    }

    /// <summary>
    /// A new instance per call: remembered attribute values last only as long as the caller keeps
    /// this object.
    /// </summary>
    public IBlockAttributesViewModel CreateBlockAttributesViewModel() => new BlockAttributesViewModel();

    public IBlockAttributeHandler CreateBlockAttributeHandler(IDocument document) =>
        new BlockAttributeHandler(document, _dialogManager, this);

    /// <summary>
    /// Every job is created as a `CloudJobMap`, whatever its name.
    /// </summary>
    public ICloudJob CreateCloudJob(string jobId, string jobTitle, string jobName, string boundaryHandle, long? boundaryHandleValue,
        DateTime timeStamp, int numberOfTasks = 0) =>
        new CloudJobMap(_languageResourceManager, jobId, jobTitle, jobName, boundaryHandle, boundaryHandleValue, timeStamp, numberOfTasks);

    public IMessageHandlerViewModel CreateErrorHandlerViewModel(IEnumerable<IMessageOption> options, string errorKey,
        params string[] parameters) => new MessageHandlerViewModel(_languageResourceManager, options, errorKey, parameters);

    public IBgtResetOverridesPromptViewModel CreateBgtResetPromptViewModel(string theme) =>
        new BgtResetOverridesPromptViewModel(_languageResourceManager, theme);

    public ICheckReportChapter<T> CreateCheckReportChapter<T>(IEnumerable<ICheckedItem> data) where T : ICheckReportItemViewModel
    {
        // Null data yields a chapter with no items.
        var items = data ?? Enumerable.Empty<ICheckedItem>();
        // The branch is chosen by exact type equality on `T`, so only the three listed item
        // interfaces work; any other `T` throws `NotSupportedException`. `OfType` drops items that
        // do not match the chosen kind.
        object chapter = typeof(T) == typeof(ICheckReportLayerItemViewModel)
            ? CheckReportLayerChapter.Create(this, items.OfType<ICheckedLayerItem>().Select(CreateCheckReportLayerItemViewModel).ToList(), _settings.CheckerSettings)
            : typeof(T) == typeof(ICheckReportObjectItemViewModel)
                ? CheckReportObjectChapter.Create(this, items.OfType<ICheckedObjectItem>().Select(CreateCheckReportObjectItemViewModel).ToList(), _settings.CheckerSettings)
                : typeof(T) == typeof(ICheckReportStyleItemViewModel)
                    ? CheckReportStyleChapter.Create(this, items.OfType<ICheckedStyleItem>().Select(CreateCheckReportStyleItemViewModel).ToList(), _settings.CheckerSettings)
                    : throw new NotSupportedException($"There is no check report chapter for {typeof(T).Name}.");
        // The cast succeeds only when the created chapter implements `ICheckReportChapter<T>` for
        // that same `T`.
        return (ICheckReportChapter<T>)chapter;
    }

    /// <summary>
    /// The groups page by pageSize alone; bufferSize has no counterpart in CheckReportGroup.
    /// </summary>
    public ICheckReportGroup<T> CreateCheckReportGroup<T>(List<T> content, string groupName, int pageSize, int bufferSize,
        IExpanderGroupItem expanderGroup, IEnumerable<ICheckReportFilter<T>> filters) where T : ICheckReportItemViewModel =>
        new CheckReportGroup<T>(content, groupName, pageSize, expanderGroup, filters);

    /// <summary>
    /// `condition` is stored with the filter's name and enabled state; this factory does not
    /// evaluate it.
    /// </summary>
    public ICheckReportFilter<T> CreateCheckReportFilter<T>(string name, bool isEnabled, Func<T, bool> condition)
        where T : ICheckReportItemViewModel => new CheckReportFilter<T>(name, isEnabled, condition);
}
