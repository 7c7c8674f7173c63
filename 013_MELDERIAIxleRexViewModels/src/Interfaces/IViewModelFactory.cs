/*
 * Declares the factory contract that builds the program's view models and helper objects from
 * services, domain records and flags supplied by the caller, so consumers depend on this interface
 * rather than on concrete constructors. Members returning Task are asynchronous, and their result
 * is only usable after awaiting; the others return the object directly. The generic check-report
 * members build on each other: filters and typed items are passed into groups, while chapters are
 * built from raw checked items, and all three are constrained to ICheckReportItemViewModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Models;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using MELDERIA.IxleRex.ViewModels.Analysis;
using MELDERIA.IxleRex.ViewModels.Common;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Pdok;

namespace MELDERIA.IxleRex.ViewModels.Interfaces;
public interface IViewModelFactory
{
    Task<IIxleRexViewModel> CreateIxleRexViewModel(ISelectionHandler selectionHandler, ICommand commandOpenInfo);
    /// <summary>
    /// The helper type is written as a partially qualified name, so C# resolves it by searching
    /// outward through the enclosing namespaces.
    /// </summary>
    Task<IInfoViewModel> CreateInfoViewModel(
        Desktop.Common.Interfaces.IUpdateSoftwareHelper updateSoftwareHelper, string productName,
        string copyright, string companyName);

    Task<ISettingsViewModel> CreateSettingsViewModel();

    IMapViewModel CreateMapViewModel();
    IPdokThemesViewModel CreatePdokThemesViewModel(List<SelectableItem<IPdokTheme>> themes);

    Task<INlcsBrowserViewModel> GetCreateNlcsBrowserViewModel(NlcsObjectBrowserType browserType);

    /// <summary>
    /// The insert parameter defaults to null, so callers that have no insert may leave it out;
    /// isCustomLayer and isCustomInsert are independent flags.
    /// </summary>
    ISelectableNlcsItem CreateSelectableNlcsItem(int nlcsId, ILayerProperties layer, string mainGroup,
        NlcsObjectBrowserType type, bool isCustomLayer, bool isCustomInsert, INlcsInsert insert = null);

    /// <summary>
    /// These three creators share one return type, so callers can handle text, dimension and
    /// multileader style settings through the same interface.
    /// </summary>
    IStyleSettingsViewModel CreateNlcsTextSettingsViewModel();
    IStyleSettingsViewModel CreateNlcsDimensionSettingsViewModel();
    IStyleSettingsViewModel CreateNlcsMultileaderSettingsViewModel();
    IEditBgtMappingViewModel CreateEditBgtMappingViewModel(IBgtMapping mapping, PdokOverride pdokOverride);
    IEditBrkMappingViewModel CreateEditBrkMappingViewModel(IBrkMapping mapping, PdokOverride pdokOverride);
    IAnalysisResultViewModel CreateAnalysisResultViewModel(long imageBlockHandle, IModelItemGroup modelItemGroup);
    IKlicMappingViewModel CreateKlicMappingViewModel(IKlicLayerMapping mapping, bool isModified);
    ICheckReportLayerItemViewModel CreateCheckReportLayerItemViewModel(ICheckedLayerItem checkedLayerItem);
    ICheckReportObjectItemViewModel CreateCheckReportObjectItemViewModel(ICheckedObjectItem checkedObjectItem);
    ICheckReportStyleItemViewModel CreateCheckReportStyleItemViewModel(ICheckedStyleItem checkedStyleItem);
    ICheckReportDetailsViewModel CreateCheckReportDetailsViewModel(ICheckReport checkReport);
    ICheckReportSummaryViewModel CreateCheckReportSummaryViewModel(ICheckReport checkReport);
    /// <summary>
    /// Results arrive already split into point, line and area sequences, and all share the element
    /// type produced by CreateAnalysisResultViewModel.
    /// </summary>
    IQuantitiesResultsViewModel CreateQuantitiesResultsViewModel(IEnumerable<IAnalysisResultViewModel> pointBased,
        IEnumerable<IAnalysisResultViewModel> lineBased, IEnumerable<IAnalysisResultViewModel> areaBased);

    /// <summary>
    /// Takes the same element type as the quantities creator, so the same analysis results can feed
    /// both the legend and the quantities view.
    /// </summary>
    ILegendViewModel CreateLegendViewModel(IEnumerable<IAnalysisResultViewModel> lines,
        IEnumerable<IAnalysisResultViewModel> hatches, IEnumerable<IAnalysisResultViewModel> symbols);

    ICustomLayerViewModel CreateCustomLibraryObjectViewModel(INlcsService nlcsService,
        ICustomLibraryObject customObject, bool isNew, bool isReadOnly, bool canEnableForSymbols, bool canEnableForHatchings);

    INlcsAttributesViewModel CreateNlcsAttributesViewModel(INlcsAttributes nlcsAttributes);

    /// <summary>
    /// Height comes before width, so swapping the two integers still compiles but produces the
    /// wrong size.
    /// </summary>
    IBlockPreview CreateBlockPreview(IDatabase database, long handle, string name, int height, int width);

    /// <summary>
    /// Takes the same parameters and returns the same type as the hatching creator that follows, so
    /// only the method chosen tells the two apart.
    /// </summary>
    ICustomInsertViewModel CreateCustomSymbolViewModel(ICustomLibraryService customLibraryService,
        INlcsService nlcsService,
        ICustomInsert customSymbol, bool isNew, bool isReadOnly);
    
    ICustomInsertViewModel CreateCustomHatchingViewModel(ICustomLibraryService customLibraryService,
        INlcsService nlcsService,
        ICustomInsert customSymbol, bool isNew, bool isReadOnly);

    /// <summary>
    /// This overload and the next differ only in their second parameter, so the compiler picks one
    /// by its static type; passing a bare null literal there would be ambiguous.
    /// </summary>
    Task<INlcsItemOptions> GenerateNlcsItemOptions(INlcsService nlcsService, INlcsRecord nlcsRecord,
        NlcsObjectBrowserType browserType);

    Task<INlcsItemOptions> GenerateNlcsItemOptions(INlcsService nlcsService, ICustomLibraryObject customLibraryObject,
        NlcsObjectBrowserType browserType);

    Task<INlcsItemGroupViewModel> CreateNlcsItemGroupViewModel(ICustomLibraryService customLibraryService, INlcsService nlcsService,
        INlcsItemViewModel parent, NlcsObjectBrowserType browserType, bool isTopGroup);
    
    IBlockAttributesViewModel CreateBlockAttributesViewModel();
    IBlockAttributeHandler CreateBlockAttributeHandler(IDocument document);

    /// <summary>
    /// The boundary is given both as a string and as a nullable long, and numberOfTasks defaults to
    /// 0 when it is left out.
    /// </summary>
    ICloudJob CreateCloudJob(string jobId, string jobTitle, string jobName, string boundaryHandle,
        long? boundaryHandleValue, DateTime timeStamp, int numberOfTasks = 0);

    /// <summary>
    /// Because parameters is params, callers may list zero or more strings after errorKey; with
    /// none, the array is empty rather than null.
    /// </summary>
    IMessageHandlerViewModel CreateErrorHandlerViewModel(IEnumerable<IMessageOption> options,
        string errorKey, params string[] parameters);

    IBgtResetOverridesPromptViewModel CreateBgtResetPromptViewModel(string theme);
    
    ICheckReportChapter<T> CreateCheckReportChapter<T>(IEnumerable<ICheckedItem> data) where T : ICheckReportItemViewModel;
    /// <summary>
    /// The filters are typed to the same T as the content, so a filter can only test the item type
    /// the group holds.
    /// </summary>
    ICheckReportGroup<T> CreateCheckReportGroup<T>(List<T> content, string groupName, int pageSize, int bufferSize, IExpanderGroupItem expanderGroup, IEnumerable<ICheckReportFilter<T>> filters) where T : ICheckReportItemViewModel;
    /// <summary>
    /// The condition receives each item of type T and returns whether it passes.
    /// </summary>
    ICheckReportFilter<T> CreateCheckReportFilter<T>(string name, bool isEnabled, Func<T, bool> condition) where T : ICheckReportItemViewModel;
}
