/*
 * Drives the analysis panel's three actions: quantity analysis, legend analysis and the checker.
 * Both analyses share one collected set of model item groups, cached in _analysisResults. The
 * cache is reused until the selection mode, the element selection (in selected mode) or the active
 * document changes. Each run turns the groups into result view models, each with a preview image
 * block created inside one document transaction. The checker runs asynchronously and toggles flags
 * that control whether its results are shown. A repair requested from the report summary re-runs
 * the checker and then opens its details.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Delegates;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using ErrorOptions = MELDERIA.IxleRex.Core.Enumerations.ErrorOptions;

namespace MELDERIA.IxleRex.ViewModels.Analysis;

public class AnalysisViewModel : ViewModelBase, IAnalysisViewModel
{
    private readonly IAnalysisService? _analysisService;
    private readonly ICheckerService? _checkerService;
    private readonly IDialogManager? _dialogManager;
    private readonly IDocumentManager? _documentManager;
    private readonly ISelectionHandler? _selectionHandler;
    private readonly IViewModelFactory? _viewModelFactory;
    private readonly GeneralSettings? _generalSettings;
    private readonly TableSettings? _tableSettings;
    private readonly CheckerSettings? _checkerSettings;
    private readonly IMessageHandler? _errorHandler;

    private bool _hasRunChecker;
    private ICheckReportSummaryViewModel? _checkReportSummary;
    private bool _isRunningChecker;
    private IQuantitiesResultsViewModel? _quantitiesResults;
    private ILegendViewModel? _legend;
    /// <summary>
    /// The groups from the last collection, plus a flag saying they are still valid for the current
    /// mode and selection, so switching between quantities and legend does not collect again.
    /// </summary>
    private IEnumerable<IModelItemGroup>? _analysisResults;
    private bool _hasRunAnalysis;
    private IEnumerable<IEntity>? _elementSelection;

    public AnalysisViewModel(
        IAnalysisService? analysisService,
        ICheckerService? checkerService,
        IDialogManager? dialogManager,
        IDocumentManager? documentManager,
        ISelectionHandler? selectionHandler,
        IViewModelFactory? viewModelFactory,
        GeneralSettings? generalSettings,
        TableSettings? tableSettings,
        CheckerSettings? checkerSettings,
        IMessageHandler? errorHandler)
    {
        _analysisService = analysisService;
        _checkerService = checkerService;
        _dialogManager = dialogManager;
        _documentManager = documentManager;
        _selectionHandler = selectionHandler;
        _viewModelFactory = viewModelFactory;
        _generalSettings = generalSettings;
        _tableSettings = tableSettings;
        _checkerSettings = checkerSettings;
        _errorHandler = errorHandler;

        // Both analysis commands share RunAnalysis, and the flag picks which view model is built
        // from the shared data.
        CommandRunQuantitiesAnalysis = new RelayCommand(_ => { RunAnalysis(true); }, actionName: "Analyse - Hoeveelheden");
        CommandRunLegendAnalysis = new RelayCommand(_ => { RunAnalysis(false); }, actionName: "Analyse - Legenda");
        CommandRunChecker = new RelayCommand(async _ => { await RunChecker(); }, actionName: "Analyse - NLCS controle");

        // The latest document selection is kept for selected mode, and switching documents drops
        // every result, because all of them refer to the previous drawing.
        _documentManager.ElementSelectionChanged += (_, elementSelection) => 
            ElementSelection = elementSelection.ToList();
        _documentManager.ActiveDocumentChanged += ClearAllResults;

        // Makes sure at least one selection mode is on, with whole-drawing mode as the default.
        if (!SelectionMode_All && !SelectionMode_Selected)
            SelectionMode_All = true;
    }

    public ICommand CommandRunLegendAnalysis { get; set; }
    public ICommand CommandRunQuantitiesAnalysis { get; set; }
    public ICommand CommandRunChecker { get; set; }

    public IEnumerable<IEntity>? ElementSelection
    {
        get => _elementSelection;
        private set
        {
            _elementSelection = value;
            // A new selection only invalidates the cached groups in selected mode; whole-drawing
            // mode never reads it.
            if (SelectionMode_Selected) _hasRunAnalysis = false;
        }
    }

    public IQuantitiesResultsViewModel? QuantitiesResults
    {
        get => _quantitiesResults; 
        set
        {
            _quantitiesResults = value; 
            // Also raises HasRunQuantitiesAnalysis, because that flag is derived from this
            // property.
            NotifyPropertiesChanged(nameof(QuantitiesResults), nameof(HasRunQuantitiesAnalysis));
        }
    }
    public ILegendViewModel? Legend
    {
        get => _legend; 
        set
        {
            _legend = value; 
            NotifyPropertiesChanged(nameof(Legend), nameof(HasRunLegendAnalysis));
        }
    }

    public bool HasRunQuantitiesAnalysis => QuantitiesResults != null;
    public bool HasRunLegendAnalysis => Legend != null;

    /// <summary>
    /// Stays true from the start of a run through a successful result, so the results area is
    /// visible while the checker is running.
    /// </summary>
    public bool ShowCheckerResults => IsRunningChecker || HasRunChecker;

    public bool IsRunningChecker
    {
        get => _isRunningChecker;
        set
        {
            _isRunningChecker = value;
            NotifyPropertiesChanged(nameof(IsRunningChecker), nameof(ShowCheckerResults));
        }
    }

    public bool HasRunChecker
    {
        get => _hasRunChecker;
        set
        {
            _hasRunChecker = value;
            NotifyPropertiesChanged(nameof(HasRunChecker), nameof(ShowCheckerResults));
        }
    }

    /// <summary>
    /// The two modes are separate flags in the table settings. CollectData tests this one first, so
    /// it wins when both are set. Either change makes the next analysis collect again.
    /// </summary>
    public bool SelectionMode_All
    {
        get => _tableSettings!.SelectionModeAll;
        set
        {
            _tableSettings!.SelectionModeAll = value; 
            _hasRunAnalysis = false;
        }
    }

    public bool SelectionMode_Selected
    {
        get => _tableSettings!.SelectionModeElements;
        set
        {
            _tableSettings!.SelectionModeElements = value; 
            _hasRunAnalysis = false;
        }
    }

    public bool Checker_IncludeLayers
    {
        // An unset checker option counts as included.
        get => _checkerSettings!.IncludeLayers ?? true;
        set => _checkerSettings!.IncludeLayers = value;
    }

    public bool Checker_IncludeObjects
    {
        get => _checkerSettings!.IncludeObjects ?? true;
        set => _checkerSettings!.IncludeObjects = value;
    }

    public bool Checker_IncludeStyles
    {
        get => _checkerSettings!.IncludeStyles ?? true;
        set => _checkerSettings!.IncludeStyles = value;
    }

    public bool Checker_IncludeDefaults
    {
        get => _checkerSettings!.IncludeDefaults ?? true;
        set => _checkerSettings!.IncludeDefaults = value;
    }

    public bool Checker_IncludeExternalReferences
    {
        get => _checkerSettings!.IncludeExternalReferences ?? true;
        set => _checkerSettings!.IncludeExternalReferences = value;
    }

    public ICheckReportSummaryViewModel? CheckReportSummary
    {
        get => _checkReportSummary;
        set
        {
            _checkReportSummary = value;
            NotifyPropertiesChanged(nameof(CheckReportSummary));

            // Each new summary gets RunRepair attached to its repair request, so repairs raised
            // from the report come back here.
            if (_checkReportSummary != null)
                _checkReportSummary.OnRequestRepair += RunRepair;
        }
    }

    /// <summary>
    /// Goes through the property setters so the bound views are notified, and clears
    /// _hasRunAnalysis so the next analysis collects fresh data.
    /// </summary>
    private void ClearAllResults()
    {
        HasRunChecker = false;
        _hasRunAnalysis = false;
        CheckReportSummary = null;
        QuantitiesResults = null;
        Legend = null;
    }

    private void RunAnalysis(bool isQuantitiesAnalysis) => 
        _dialogManager!.ShowProgress(progressHelper => RunAnalysis(progressHelper, isQuantitiesAnalysis));

    private void RunAnalysis(IProgressHelper progressHelper, bool isQuantitiesAnalysis)
    {
        // Data is collected only when the cache is invalid; running quantities and then legend
        // collects once.
        if (!_hasRunAnalysis)
        {
            _analysisResults = CollectData(() => 
                    _analysisService!.CollectModelItemGroups(progressHelper), 
                selection => 
                    _analysisService!.CollectModelItemGroups(selection, progressHelper));
        }

        // Null comes back in selected mode when nothing was chosen, or when neither mode is set.
        // The previous results and cache state are then left as they were.
        if (_analysisResults == null) return;

        _hasRunAnalysis = true;

        if (isQuantitiesAnalysis)
        {
            // Dimension 0, 1 and 2 split the groups into blocks, lines and areas, each sorted by
            // key.
            var blocks = ConvertToViewModels(progressHelper, _analysisResults.Where(x => x.Dimension == 0))
                .OrderBy(x => x.Key);
            var lines = ConvertToViewModels(progressHelper, _analysisResults.Where(x => x.Dimension == 1))
                .OrderBy(x => x.Key);
            var areas = ConvertToViewModels(progressHelper, _analysisResults.Where(x => x.Dimension == 2))
                .OrderBy(x => x.Key);

            QuantitiesResults = _viewModelFactory!.CreateQuantitiesResultsViewModel(blocks, lines, areas);
            // Only one of QuantitiesResults and Legend is non-null after a run, so only the panel
            // just asked for is shown.
            Legend = null;
        }
        else
        {
            var lines = ConvertToViewModels(progressHelper, _analysisResults.Where(x => x.Type == ModelItemType.Polyline)).OrderBy(x => x.Key);
            var hatches = ConvertToViewModels(progressHelper, _analysisResults.Where(x => x.Type == ModelItemType.Hatching)).OrderBy(x => x.Key);
            var symbols = ConvertToViewModels(progressHelper, _analysisResults.Where(x => x.Type == ModelItemType.Symbol)).OrderBy(x => x.Key);

            QuantitiesResults = null;
            Legend = _viewModelFactory!.CreateLegendViewModel(lines, hatches, symbols);
        }
    }

    private IEnumerable<IAnalysisResultViewModel> ConvertToViewModels(
        IProgressHelper progressHelper,
        IEnumerable<IModelItemGroup> modelItemGroups)
    {
        List<IAnalysisResultViewModel>? results;

        // One transaction covers creating every preview image. It is committed after the loop,
        // including when the user chose to stop early.
        using var transaction = _documentManager!.ActiveDocument.StartTransaction(true);

        var database = _documentManager!.ActiveDocument.Database;

        var scale = (int)_generalSettings!.Scale;
        var scaleFactor = _analysisService!.GetScaleFactor(database, scale, out _);
        // Example: scale factor 2 and ColumnScale_Preview 1.5 give a column width of 15, a row
        // height of 2 and an image margin argument of 0.4.
        var columnWidth = scaleFactor * _tableSettings!.ColumnScale_Preview * 5;
        var rowHeight = scaleFactor;
        results = new List<IAnalysisResultViewModel>();

        // This flag has three states: null means the user has not been asked yet, true means keep
        // going and skip failed groups, and false means skip all remaining groups.
        bool? continueOnError = null;

        progressHelper.ForEach(modelItemGroups,
            modelItemGroup =>
            {
                // ForEach still visits the rest of the groups, so stopping is done by returning
                // early here.
                if (continueOnError == false) return;

                var imageBlockHandle =
                    database.GetImageBlockHandle(transaction, modelItemGroup, columnWidth, rowHeight, scaleFactor * 0.2);

                // A handle of 0 or less means no preview was made, and that group gets no result
                // row.
                if (imageBlockHandle > 0) 
                    results.Add(_viewModelFactory!.CreateAnalysisResultViewModel(imageBlockHandle, modelItemGroup));
                else if (!continueOnError.HasValue)
                {
                    // No closes the dialog; Yes is preselected.
                    var imageFailedDialogOptions = new List<IMessageOption>
                    {
                        new MessageOption(() => { }, ErrorOptions.MessageYesNo.No, closeDialog: true),
                        new MessageOption(() => { }, ErrorOptions.MessageYesNo.Yes, isChecked: true)
                    };

                    // The user is asked only on the first failure, and the answer is reused for
                    // all later ones.
                    continueOnError = (ErrorOptions.MessageYesNo)_errorHandler!.ShowMessage(imageFailedDialogOptions,
                                          "Analysis_PreviewImageFailed").Option ==
                                      ErrorOptions.MessageYesNo.Yes;
                }
            }, "GeneratingImages");

        transaction.Commit();

        return results;
    }

    private async Task RunChecker()
    {
        // In whole-drawing mode handles is null and is passed to the checker as is; in selected
        // mode it holds the handles of the chosen entities.
        var handles = CollectData(() => null, 
            selection =>
            { 
                return selection.Select(x => x.Handle);
            });

        // Outside all-mode, null means nothing was selected, so the checker does not run.
        if (handles == null && !SelectionMode_All) return;

        // Setting IsRunningChecker keeps ShowCheckerResults true during the run, while the cleared
        // HasRunChecker marks the old report as out of date.
        HasRunChecker = false;
        IsRunningChecker = true;
        var checkReport = await _checkerService!.RunChecker(
            Checker_IncludeLayers, Checker_IncludeObjects, Checker_IncludeStyles, Checker_IncludeDefaults,
            Checker_IncludeExternalReferences, handles);
        
        // If no report comes back, an error is shown. The old summary object is kept, but
        // HasRunChecker stays false.
        if (checkReport != null)
        {
            CheckReportSummary = _viewModelFactory!.CreateCheckReportSummaryViewModel(checkReport);
            HasRunChecker = true;
        }
        else
        {
            _errorHandler!.ShowMessage(MessageOption.GenerateOkLogOptions(), "Checker_Run_Failed");
        }

        IsRunningChecker = false;
    }

    /// <summary>
    /// Whole-drawing mode delegates straight to collectAll. Selected mode uses the stored selection
    /// and prompts the user only when it is null or empty. An empty result, or neither mode set,
    /// returns null.
    /// </summary>
    private IEnumerable<T>? CollectData<T>(
        System.Func<IEnumerable<T>?> collectAll,
        System.Func<IEnumerable<IEntity>, IEnumerable<T>?> collectSelected)
    {
        if (SelectionMode_All)
            return collectAll();

        if (SelectionMode_Selected)
        {
            var selection = ElementSelection;

            // The selection made at the prompt is used for this call only and is not stored in
            // ElementSelection.
            if (selection == null || !selection.Any())
                selection = _selectionHandler!.MakeSelection(MELDERIA.Desktop.Common.Utils.Resource.GetTranslatedValueByKey("PromptMessages_SelectElements_ForAnalysis"));

            if(selection != null && selection.Any())
                return collectSelected(selection);
        }

        return null;
    }

    private async Task RunRepair(IEnumerable<ICheckedLayerItem> layers, IEnumerable<ICheckedObjectItem> objectItems,
        bool fixColor, bool fixLineType, bool fixLineWeight)
    {
        // The repair runs inside the progress dialog before the checker is started again, so the
        // new report reflects the repaired state.
        _dialogManager!.ShowProgress(p => 
            _checkerService!.RunRepair(layers, objectItems, fixColor, fixLineType, fixLineWeight, p));

        await RunChecker();

        // Details open only when the re-run produced a report, and they belong to the new summary
        // created by that run.
        if (HasRunChecker)
            CheckReportSummary!.CommandOpenDetails.Execute(null);
    }
}
