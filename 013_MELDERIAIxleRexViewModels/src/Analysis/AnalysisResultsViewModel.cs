/*
 * Base view model for analysis result panels. Derived classes supply the analysis type, table
 * placement and Excel export. This class keeps the injected service and settings for them and
 * builds the two commands with telemetry names. It also turns result rows into table groups and
 * raises FiltersChanged. The IsInsertingTable flag gates the place-table command, so a derived
 * PlaceTable can block repeat runs while it works.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Delegates;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Analysis;

public abstract class AnalysisResultsViewModel : ViewModelBase
{
    protected readonly IAnalysisService _analysisService;
    protected readonly GeneralSettings _generalSettings;
    protected readonly TableSettings _tableSettings;

    public event AnalysisDelegates.NotifyFiltersChanged FiltersChanged;

    public AnalysisResultsViewModel(
        IAnalysisService analysisService,
        GeneralSettings generalSettings,
        TableSettings tableSettings)
    {
        _analysisService = analysisService;
        _generalSettings = generalSettings;
        _tableSettings = tableSettings;

        // The lambda ignores its argument and reads AnalysisType only when telemetry is recorded,
        // so the derived class's value is used rather than anything fixed during construction.
        var additionalTelemetryValues = new System.Collections.Generic.Dictionary<string, System.Func<object, object>>
        {
            { "Type", x => AnalysisType }
        };

        // Placing a table can execute only while IsInsertingTable is false; the export command has
        // no such condition.
        CommandPlaceTable = new RelayCommand(async (_) => await PlaceTable(), (_) => !IsInsertingTable, "Analyse - Plaats tabel", additionalTelemetryValues);
        CommandExportToExcel = new RelayCommand((_) => ExportToExcel(), null, "Analyse - Export naar Excel", additionalTelemetryValues);
    }

    public ICommand CommandPlaceTable { get; set; }

    public ICommand CommandExportToExcel { get; set; }

    private bool _isInsertingTable;
    public bool IsInsertingTable
    {
        get => _isInsertingTable;
        set
        {
            _isInsertingTable = value;
            NotifyPropertiesChanged(nameof(IsInsertingTable));
        }
    }

    /// <summary>
    /// The projection is lazy: each enumeration builds new TableModelItemGroup objects from the
    /// current view model values.
    /// </summary>
    protected IEnumerable<ITableModelItemGroup> ConvertToTableModels(IEnumerable<IAnalysisResultViewModel> viewModels) =>
        viewModels.Select(
            x => new Core.Models.TableModels.TableModelItemGroup(
                x.ImageBlockHandle,
                x.Description,
                x.Count,
                x.TotalLength,
                x.TotalArea
            ));

    /// <summary>
    /// Raises nothing when no handler is attached.
    /// </summary>
    protected void NotifyFiltersChanged(bool showCount, bool showLength, bool showArea)
    {
        FiltersChanged?.Invoke(showCount, showLength, showArea);
    }

    protected abstract string AnalysisType { get; }

    protected abstract Task PlaceTable();

    protected abstract void ExportToExcel();
}
