/*
 * Shows a fixed summary of an NLCS check report and offers two actions on it. The constructor
 * counts the checked and valid layer, object and style items once, so the get-only count
 * properties never change afterwards. The details command builds a details view model and opens it
 * in a dialog, and any repair request raised there is passed on through this class's own
 * OnRequestRepair event. The place-table command inserts the report into the active drawing. While
 * that insert runs, IsInsertingTable stays true and the command's can-execute check returns false.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Delegates;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Logger = MELDERIA.Desktop.Common.Utils.Logger;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport
{
    /// <inheritdoc cref="ICheckReportSummaryViewModel"/>
    public class CheckReportSummaryViewModel : ViewModelBase, ICheckReportSummaryViewModel
    {
        #region Backing Fields
        private readonly IDocumentManager _documentManager;
        private readonly IDialogManager _dialogManager;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IAnalysisService _analysisService;
        private readonly ICheckReport _checkReport;
        private readonly GeneralSettings _generalSettings;
        private readonly TableSettings _tableSettings;
        private readonly IMessageHandler _errorHandler;
        /// <summary>
        /// Backs IsInsertingTable. It is true only while PlaceReportAsTable is inside its try
        /// block.
        /// </summary>
        private bool _isInsertingTable;
        #endregion

        #region Events
        /// <inheritdoc/>
        public event AnalysisDelegates.RequestRepair OnRequestRepair;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="checkReport">The report of the nlcs check.</param>
        public CheckReportSummaryViewModel(
            IDocumentManager documentManager,
            IDialogManager dialogManager,
            IViewModelFactory viewModelFactory,
            IAnalysisService analysisService,
            ICheckReport checkReport,
            GeneralSettings generalSettings,
            TableSettings tableSettings,
            IMessageHandler errorHandler)
        {
            _documentManager = documentManager;
            _dialogManager = dialogManager;
            _viewModelFactory = viewModelFactory;
            _analysisService = analysisService;
            _checkReport = checkReport;
            _generalSettings = generalSettings;
            _tableSettings = tableSettings;
            _errorHandler = errorHandler;

            // With a null report, NlcsVersion stays null and every count stays 0.
            // PlaceReportAsTable handles the same case by showing a message.
            if (_checkReport != null)
            {
                NlcsVersion = _checkReport.NlcsVersion;

                // Each count enumerates the report's item collection once, here in the
                // constructor.
                NumberOfCheckedLayerItems = _checkReport.LayerItems.Count();
                // Example: 10 layer items of which 7 have IsValid set give
                // NumberOfCheckedLayerItems 10 and NumberOfCorrectLayerItems 7.
                NumberOfCorrectLayerItems = _checkReport.LayerItems.Count(x => x.IsValid);

                NumberOfCheckedObjectItems = _checkReport.ObjectItems.Count();
                NumberOfCorrectObjectItems = _checkReport.ObjectItems.Count(x => x.IsValid);

                NumberOfCheckedStyleItems = _checkReport.StyleItems.Count();
                NumberOfCorrectStyleItems = _checkReport.StyleItems.Count(x => x.IsValid);
            }

            // This command is given no can-execute predicate, unlike the place-table command
            // below.
            CommandOpenDetails = new RelayCommand(
                (x) =>
                {
                    OpenDetails();
                },
                null,
                "Analyse - NLCS rapport details");

            // The predicate reads IsInsertingTable, so the command reports that it cannot execute
            // while an earlier insert is still being awaited.
            CommandPlaceCheckerReport = new RelayCommand(
                async (x) =>
                {
                    await PlaceReportAsTable();
                },
                (x) => !IsInsertingTable,
                "Analyse - Plaats tabel",
                new Dictionary<string, Func<object, object>>
                {
                    { "Type", (x) => "Controle rapport" },
                });
        }
        #endregion

        #region Properties
        /// <inheritdoc/>
        public string NlcsVersion { get; }

        /// <inheritdoc/>
        public int NumberOfCheckedLayerItems { get; }

        /// <inheritdoc/>
        public int NumberOfCorrectLayerItems { get; }

        /// <inheritdoc/>
        public int NumberOfCheckedObjectItems { get; }

        /// <inheritdoc/>
        public int NumberOfCorrectObjectItems { get; }

        /// <inheritdoc/>
        public int NumberOfCheckedStyleItems { get; }

        /// <inheritdoc/>
        public int NumberOfCorrectStyleItems { get; }

        /// <inheritdoc/>
        public ICommand CommandOpenDetails { get; set; }

        /// <inheritdoc/>
        public ICommand CommandPlaceCheckerReport { get; set; }

        /// <inheritdoc/>
        public bool IsInsertingTable
        {
            get => _isInsertingTable;
            set
            {
                _isInsertingTable = value;
                // Raises the change notification so that bindings on IsInsertingTable update.
                NotifyPropertiesChanged(nameof(IsInsertingTable));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// See <see cref="CommandOpenDetails"/>.
        /// </summary>
        private void OpenDetails()
        {
            // Every call creates a new details view model for the same report.
            ICheckReportDetailsViewModel viewModel = _viewModelFactory.CreateCheckReportDetailsViewModel(_checkReport);
            // Routes repair requests from the details dialog through EchoRepairRequest to this
            // class's subscribers. The details view model never sees those subscribers directly.
            viewModel.OnRequestRepair += EchoRepairRequest;

            _dialogManager.OpenModal_NlcsReportDetails(viewModel);
        }

        /// <summary>
        /// Echoes repair requests.
        /// </summary>
        private Task EchoRepairRequest(IEnumerable<ICheckedLayerItem> layers, IEnumerable<ICheckedObjectItem> objectItems, bool fixColor, bool fixLineType, bool fixLineWeight)
        {
            // The handler's returned Task is passed back, so the caller can await the repair and
            // observe any fault in it.
            return OnRequestRepair?.Invoke(layers, objectItems, fixColor, fixLineType, fixLineWeight) ?? Task.CompletedTask;
        }

        /// <summary>
        /// See <see cref="CommandPlaceCheckerReport"/>.
        /// </summary>
        private async Task PlaceReportAsTable()
        {
            // Without a report there is nothing to insert, so the user gets an OK message and the
            // flag is never set.
            if (_checkReport == null)
            {
                _errorHandler.ShowMessage(
                    MessageOption.GenerateOkOption(),
                    "Checker_PlaceTable");

                return;
            }

            try
            {
                // The flag is set before any editor or service call, so the command stays blocked
                // for the whole insert, including the await.
                IsInsertingTable = true;
                // The UCS rotation is read from the editor of the active document, and the
                // InsertToLocalUcs setting is passed along. This call sits inside the try block,
                // so its failures are caught too.
                double ucsRotation = _documentManager.ActiveDocument.Editor.GetUcsRotation(_generalSettings.InsertToLocalUcs);
                await _analysisService.InsertReportAsTable(
                    _checkReport,
                    (int)_generalSettings.Scale,
                    _tableSettings,
                    ucsRotation);
            }
            catch (Exception ex)
            {
                // Failures from the rotation lookup or the insert are logged only; the user is not
                // shown a message.
                Logger.LogException(ex, "Unexpected error occurred while placing report as table: {0}.");
            }
            finally
            {
                // Runs on success and on failure, so IsInsertingTable always returns to false and
                // the command can execute again.
                IsInsertingTable = false;
            }
        }
        #endregion
    }
}
