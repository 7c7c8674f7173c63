/*
 * Places NAP height labels in the active drawing in one of two modes. In point mode, each picked
 * point is sent to the NAP service and the returned entity is drawn. In area mode, a polyline
 * outline is posted as a single request together with DeltaX and DeltaY. Instances come from
 * Create, which awaits the status URL lookup before returning. The area can come from a map
 * polygon inserted through IMapViewModel, from the document's current selection tracked via
 * ElementSelectionChanged, or from a prompt. The ground-level flag and both deltas read and write
 * PdokSettings directly.
 */
using System;
using MELDERIA.IxleRex.Core.Interfaces;
using System.Windows.Input;
using System.Threading.Tasks;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Extensions;
using MELDERIA.Desktop.Common.Models;
using System.Linq;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Data.Enumerations;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public class NapHeightsViewModel : ViewModelBase, INapHeightsViewModel
    {
        private readonly IDocumentManager _documentManager;
        private readonly IPdokService _pdokService;
        private readonly IMapViewModel _mapViewModel;
        private readonly INapService _napService;
        private readonly ISelectionHandler _selectionHandler;
        private readonly IDrawHandler _drawHandler;
        private readonly GeneralSettings _generalSettings;
        private readonly PdokSettings _pdokSettings;
        private readonly IMessageHandler _errorHandler;
        private readonly ILanguageResourceManager _languageResourceManager;

        private IPolyline _selectedArea;
        private bool _selectArea;
        private string _pdokStatusUrl;

        /// <summary>
        /// Construction is split so the async status URL lookup can be awaited. Because the
        /// constructor is private, every instance has PdokStatusUrl set once Create completes.
        /// </summary>
        public static async Task<NapHeightsViewModel> Create(
            IDocumentManager documentManager,
            IPdokService pdokService,
            IMapViewModel mapViewModel,
            INapService napService,
            ISelectionHandler selectionHandler,
            IDrawHandler drawHandler,
            GeneralSettings generalSettings,
            PdokSettings pdokSettings,
            IMessageHandler errorHandler,
            ILanguageResourceManager languageResourceManager)
        {
            var viewModel = new NapHeightsViewModel(
                documentManager, pdokService, mapViewModel, napService, selectionHandler, drawHandler,
                generalSettings, pdokSettings, errorHandler, languageResourceManager);

            await viewModel.InitializePdokStatusUrlsAsync();

            return viewModel;
        }

        private NapHeightsViewModel(
            IDocumentManager documentManager,
            IPdokService pdokService,
            IMapViewModel mapViewModel,
            INapService napService,
            ISelectionHandler selectionHandler,
            IDrawHandler drawHandler,
            GeneralSettings generalSettings,
            PdokSettings pdokSettings,
            IMessageHandler errorHandler,
            ILanguageResourceManager languageResourceManager)
        {
            _documentManager = documentManager;
            _pdokService = pdokService;
            _mapViewModel = mapViewModel;
            _napService = napService;
            _selectionHandler = selectionHandler;
            _drawHandler = drawHandler;
            _generalSettings = generalSettings;
            _pdokSettings = pdokSettings;
            _errorHandler = errorHandler;
            _languageResourceManager = languageResourceManager;

            // Telemetry records the mode as Gebied for area selection and Puntselectie otherwise,
            // plus the ground-level flag.
            CommandStart = new RelayCommand(async (_) =>
            {
                await Start();
            },
            null,
            "NAP Heights - Start", new Dictionary<string, Func<object, object>>
            {
                {"Mode", x => SelectArea ? "Gebied" : "Puntselectie"},
                {"UseGroundlevel", x => UseGroundLevel}
            });

            SelectPoints = true;
            SelectArea = false;

            // Keeps SelectedArea in step with the document selection, so a polyline selected
            // beforehand is used without a prompt.
            _documentManager.ElementSelectionChanged += (s, e) =>
            {
                UpdateSelection(e);
            };
        }

        public ICommand CommandStart { get; set; }

        public IPolyline SelectedArea
        {
            get => _selectedArea;
            set
            {
                _selectedArea = value;

                // IsAreaSelected is derived from both this value and SelectArea, so both setters
                // notify it.
                NotifyPropertiesChanged(new[] {nameof(SelectedArea), nameof(IsAreaSelected) });
            }
        }

        public bool SelectPoints { get; set; }

        public bool SelectArea
        {
            get => _selectArea;
            set
            {
                _selectArea = value;

                NotifyPropertiesChanged(new[] {nameof(SelectArea), nameof(IsAreaSelected) });
            }
        }

        public bool UseGroundLevel
        {
            // An unset setting reads as true; the setter writes straight into the shared
            // PdokSettings object.
            get => _pdokSettings.UseGroundLevel ?? true;
            set => _pdokSettings.UseGroundLevel = value;
        }

        public uint DeltaX
        {
            get => _pdokSettings.NapDeltaX;
            set => _pdokSettings.NapDeltaX = value;
        }

        public uint DeltaY
        {
            get => _pdokSettings.NapDeltaY;
            set => _pdokSettings.NapDeltaY = value;
        }

        public bool IsAreaSelected => SelectArea && SelectedArea != null;

        public string PdokStatusUrl => _pdokStatusUrl;

        private async Task Start()
        {
            if (SelectArea)
            {
                await SendRequest();
            }
            else
            {
                await ChoosePoints();
            }
        }

        private async Task<bool> HasMapSelection()
        {
            // Only a map polygon of at least three points counts. It is first inserted into the
            // drawing through the map view model, and then this returns true.
            if (_mapViewModel.SelectedPolygon != null && _mapViewModel.SelectedPolygon.Count() >= 3)
            {
                await _mapViewModel.InsertSelection();
                return true;
            }

            return false;
        }

        private bool ChooseArea()
        {
            // Prompts for one polyline, opened for reading. A null result means no polyline was
            // chosen, which ChooseArea reports as false.
            SelectedArea = _selectionHandler.SelectEntity<IPolyline>(
                _languageResourceManager.GetTranslatedValueByKey("PromptMessages_SelectPolyline"),
                _languageResourceManager.GetTranslatedValueByKey("PromptMessages_InvalidSelection_Polyline"),
                DBObjectOpenMode.ForRead);

            return SelectedArea != null;
        }

        private async Task ChoosePoints()
        {
            // Keeps asking for points until SelectPoint returns null. Each point is handled on its
            // own, so a failure is logged and reported and the loop moves on to the next pick.
            while (true)
            {
                var point = _selectionHandler.SelectPoint();

                if (point == null) { break; }

                try
                {
                    var startPoint = _documentManager.ActiveDocument.Editor.TranslatePointToWcs(point);
                    // The request and the returned label are in meters.
                    startPoint = startPoint.ConvertToMeters(_documentManager.ActiveDocument.Units);

                    // The InsertToLocalUcs flag is passed inverted, or as null when it is unset.
                    // The returned rotation is negated before it is applied to the label.
                    var rotation = -_documentManager.ActiveDocument.Editor.GetUcsRotation(_generalSettings.InsertToLocalUcs == null ? null : !_generalSettings.InsertToLocalUcs);

                    // A null result means no height was found for that point, and it is reported
                    // in the editor instead of being drawn.
                    var drawEntity = await _napService.GetPoint(startPoint.X, startPoint.Y, _generalSettings.TextHeight, UseGroundLevel);

                    if (drawEntity != null)
                    {
                        drawEntity.AngleRadians = rotation;

                        // Each label gets its own transaction, so labels drawn before a later
                        // failure stay committed.
                        using (var trans = _documentManager.ActiveDocument.StartTransaction(true))
                        {
                            _drawHandler.DrawEntity(trans, drawEntity);
                            trans.Commit();
                        }
                    }
                    else
                    {
                        _documentManager.ActiveDocument.Editor.WriteMessage(_languageResourceManager.GetTranslatedValueByKey("Pdok_Nap_UnknownHeight"));
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(ex, "An unexpected error occurred while retrieving NAP Heights: {0}.");
                    _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "Nap_ChoosePointFailed");
                }
            }
        }

        private async Task SendRequest()
        {
            // The area source is tried in order: a map polygon of three or more points, then an
            // already selected polyline, and only then a prompt. Short-circuiting means the prompt
            // appears only when neither of the first two is present.
            if (await HasMapSelection() || SelectedArea != null || ChooseArea())
            {
                // The outline goes out in meters together with the polyline's display handle. A
                // true result is shown as a process-started bubble naming the translated NAP
                // dataset; false is shown as an error message.
                var result = await _napService.PostRequest(
                    SelectedArea.GetCoordinatesInMeters(_documentManager.ActiveDocument.Units), SelectedArea.DisplayHandle,
                    DeltaX, DeltaY, _generalSettings.TextHeight, UseGroundLevel);

                var pdok = _languageResourceManager.GetTranslatedValueByKey("Pdok_NAP");

                if (result)
                {
                    _documentManager.ActiveDocument.ShowBubbleMessage(
                        _languageResourceManager.GetTranslatedValueByKey("Notifications_ProcessStarted_Caption"),
                        string.Format(_languageResourceManager.GetTranslatedValueByKey("Notifications_ProcessStarted_Message"), pdok),
                        false);
                }
                else
                {
                    _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "Nap_RequestFailed");
                }
            }
        }

        private void UpdateSelection(IEnumerable<IEntity> e)
        {
            // Exactly one selected polyline becomes the area; no selection, several entities or a
            // single non-polyline entity clear it.
            if (e.Count() == 1)
            {
                var entity = e.First() as IPolyline;

                if (entity != null)
                {
                    SelectedArea = entity;
                    return;
                }
            }

            SelectedArea = null;
        }

        private async Task InitializePdokStatusUrlsAsync()
        {
            // Looks up the status URL for the Ahn dataset state.
            _pdokStatusUrl = await _pdokService.GetPdokStateUrl(PdokDatasetState.Ahn);
        }
    }
}
