/*
 * Keeps one selected layer and one selected style for each of text, dimensions and multileaders in
 * the active CAD document, and exposes commands to insert, pick and update these objects. A layer
 * is found from a main group plus the saved status, discipline and text height. Each Update*Layer
 * call then runs the matching Update*Style, which builds the style from the document units and the
 * general and NLCS settings. The same chains run again when the text height or scale changes, when
 * the active document switches, when a main group is set, and when the settings view model raises
 * a change. The update commands rewrite every entity in the implied selection inside one
 * transaction, and the IsUpdatingStyles and IsUpdatingLayers flags stop those rewrites from
 * overlapping. Instances come only from Create, which awaits Initialize before returning.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.ComponentModel;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Nlcs
{
    public class NlcsViewModel : ViewModelBase, INlcsViewModel
    {
        /// <summary>
        /// Action names passed to RelayCommand. Several commands share one name and are told apart
        /// by the Type entry that CreateTelemetryDefinitions adds.
        /// </summary>
        private const string _commandName_Browse = "NLCS - Doorzoeken";
        private const string _commandName_Activate = "NLCS - Activeren";
        private const string _commandName_Pick = "NLCS - Pipet";
        private const string _commandName_Update = "NLCS - Bijwerken";

        /// <summary>
        /// Services and selectors are received once through Create and are never reassigned.
        /// </summary>
        private readonly IDialogManager _dialogManager;
        private readonly IDocumentManager _documentManager;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly INlcsService _nlcsService;
        private readonly ICustomLibraryService _customLibraryService;
        private readonly ISelectionHandler _selectionHandler;
        /// <summary>
        /// Supplies TextHeight, Scale and UseAnnotativeScaling, which every style lookup and insert
        /// reads. Its TextHeightUpdated and ScaleUpdated events start refreshes.
        /// </summary>
        private readonly GeneralSettings _generalSettings;
        /// <summary>
        /// Stores the last-selected main groups, status and discipline, and the font, italic, arrow
        /// and decimal options for each type. The SelectedXMainGroup properties read and write it
        /// directly, with no backing field in this class.
        /// </summary>
        private readonly NlcsSettings _nlcsSettings;

        /// <summary>
        /// Current layer for each annotation type. It is set by the Update*Layer methods or the
        /// pick commands and is made current before an insert.
        /// </summary>
        private ILayerProperties? _selectedTextLayer;
        private ILayerProperties? _selectedDimensionLayer;
        private ILayerProperties? _selectedMultileaderLayer;

        /// <summary>
        /// Hold the style objects behind the Selected*Style properties. The insert commands'
        /// predicates check that these are non-null.
        /// </summary>
        private ITextStyle? _selectedTextStyleName;
        private IDimensionStyle? _selectedDimensionStyleName;
        private IMultileaderStyle? _selectedMultileaderStyleName;

        /// <summary>
        /// Re-entrancy guards. While one is true, UpdateStyleAttributes returns at once, and
        /// UpdateNlcsAttributes skips its entity loop.
        /// </summary>
        private bool _isUpdatingStyles;
        private bool _isUpdatingLayers;

        /// <summary>
        /// Bound pick flags. TogglePickers sets the text, dimension and multileader flags and
        /// raises notifications for them. Layer, symbol and hatch picking is steered through each
        /// selector's CanPick instead.
        /// </summary>
        public bool IsPickEnabled_Layer { get; set; } = true;
        public bool IsPickEnabled_Symbol { get; set; } = true;
        public bool IsPickEnabled_Hatch { get; set; } = true;
        public bool IsPickEnabled_Text { get; set; } = true;
        public bool IsPickEnabled_Dimension { get; set; } = true;
        public bool IsPickEnabled_Multileader { get; set; } = true;

        /// <summary>
        /// Wires the dependencies, builds every command and subscribes to the settings, document
        /// and selector events. It loads no data, so it is private and only reached through Create,
        /// which then awaits Initialize.
        /// </summary>
        private NlcsViewModel
        (
            IDialogManager dialogManager,
            IDocumentManager documentManager,
            IViewModelFactory viewModelFactory,
            INlcsSettingsViewModel nlcsSettingsViewModel,
            INlcsService nlcsService,
            ICustomLibraryService customLibraryService,
            ISelectionHandler selectionHandler,
            INlcsSelector layerSelector,
            INlcsSelector symbolSelector,
            INlcsSelector hatchingSelector,
            GeneralSettings generalSettings,
            NlcsSettings nlcsSettings
        )
        {
            _dialogManager = dialogManager;
            _documentManager = documentManager;
            _viewModelFactory = viewModelFactory;

            NlcsSettingsViewModel = nlcsSettingsViewModel;
            _nlcsService = nlcsService;
            _customLibraryService = customLibraryService;
            _selectionHandler = selectionHandler;
            LayerSelector = layerSelector;
            SymbolSelector = symbolSelector;
            HatchingSelector = hatchingSelector;

            _generalSettings = generalSettings;
            _nlcsSettings = nlcsSettings;

            #region Commands

            // Each edit command opens a settings dialog for its type and refreshes the matching
            // layer or style when the dialog is confirmed.
            CommandEditTextOptions = new RelayCommand(
                (_) => EditTextOptions(),
                null,
                actionName: "NLCS - Bewerk text"
            );

            CommandEditDimensionOptions = new RelayCommand(
                async (_) => await EditDimensionOptions(),
                null,
                actionName: "NLCS - Bewerk maatvoering"
            );

            CommandEditMultileaderOptions = new RelayCommand(
                async (_) => await EditMultileaderOptions(),
                null,
                actionName: "NLCS - Bewerk multileader"
            );

            // The predicate is true only while a text style is selected. Setting SelectedTextStyle
            // to null, for example when a style lookup returns nothing, therefore disables
            // insertion.
            CommandInsertText = new RelayCommand(
                (_) => InsertText(),
                _ => SelectedTextStyle != null,
                actionName: _commandName_Activate,
                telemetryParams: CreateTelemetryDefinitions(NlcsObjectBrowserType.Text)
            );

            CommandInsertDimension = new RelayCommand(
                async (_) => await InsertDimension(),
                _ => SelectedDimensionStyle != null,
                actionName: _commandName_Activate,
                telemetryParams: CreateTelemetryDefinitions(NlcsObjectBrowserType.Dimension)
            );

            CommandInsertMultileader = new RelayCommand(
                async (_) => await InsertMultileader(),
                _ => SelectedMultileaderStyle != null,
                actionName: _commandName_Activate,
                telemetryParams: CreateTelemetryDefinitions(NlcsObjectBrowserType.Multileader)
            );

            // The pick commands pass no predicate. Around each pick, TogglePickers turns the
            // matching IsPickEnabled flag off and then back on.
            CommandPickText = new RelayCommand(
                async (_) => await PickText(),
                actionName: _commandName_Pick,
                telemetryParams: CreateTelemetryDefinitions(NlcsObjectBrowserType.Text)
            );

            CommandPickDimension = new RelayCommand(
                async (_) => await PickDimension(),
                actionName: _commandName_Pick,
                telemetryParams: CreateTelemetryDefinitions(NlcsObjectBrowserType.Dimension)
            );

            CommandPickMultileader = new RelayCommand(
                async (_) => await PickMultileader(),
                actionName: _commandName_Pick,
                telemetryParams: CreateTelemetryDefinitions(NlcsObjectBrowserType.Multileader)
            );

            // Reapplies the value last chosen in the settings view model to the entities in the
            // implied selection. The telemetry Type entry records which attribute changed.
            CommandUpdateStatus = new RelayCommand(
                async (_) => await UpdateNlcsAttributes(status: NlcsSettingsViewModel.StatusLastSelected),
                actionName: _commandName_Update,
                telemetryParams: CreateTelemetryDefinitions("Status")
            );

            CommandUpdateDiscipline = new RelayCommand(
                async (_) => await UpdateNlcsAttributes(discipline: NlcsSettingsViewModel.DisciplineLastSelected),
                actionName: _commandName_Update,
                telemetryParams: CreateTelemetryDefinitions("Discipline")
            );

            CommandUpdateAspect = new RelayCommand(
                async (_) => await UpdateNlcsAttributes(aspect: NlcsSettingsViewModel.AspectLastSelected),
                actionName: _commandName_Update,
                telemetryParams: CreateTelemetryDefinitions("Aanzicht")
            );

            // The scale and text height commands pass both current values. Either one therefore
            // rewrites text, dimension and multileader styles, and it rescales block references
            // because scale is non-null.
            CommandUpdateScale = new RelayCommand(
                async (_) => await UpdateStyleAttributes(textHeight: _generalSettings.TextHeight, scale: _generalSettings.Scale),
                actionName: _commandName_Update,
                telemetryParams: CreateTelemetryDefinitions("Schaal")
            );

            CommandUpdateTextHeight = new RelayCommand(
                async (_) => await UpdateStyleAttributes(textHeight: _generalSettings.TextHeight, scale: _generalSettings.Scale),
                actionName: _commandName_Update,
                telemetryParams: CreateTelemetryDefinitions("Tekst hoogte")
            );

            #endregion

            // The layers are re-resolved first, because the text and multileader lookups take the
            // height. Only then are the selected entities restyled, so the text layer used inside
            // UpdateStyleAttributes already matches the new height. Scale is null here, so block
            // references are not rescaled.
            _generalSettings.TextHeightUpdated += async () => 
            {
                await UpdateTextLayer();
                await UpdateDimensionLayer();
                await UpdateMultileaderLayer();
                await UpdateStyleAttributes(textHeight: generalSettings.TextHeight);
            };

            // Only scale is passed to the style update. Because textHeight is null,
            // UpdateStyleAttributes does not move text onto the text layer, but block references
            // are rescaled.
            _generalSettings.ScaleUpdated += async () =>
            {
                await UpdateTextLayer();
                await UpdateDimensionLayer();
                await UpdateMultileaderLayer();
                await UpdateStyleAttributes(scale: generalSettings.Scale);
            };

            // A document switch reruns all three lookups, so the styles are rebuilt with the new
            // document's units.
            _documentManager.ActiveDocumentChanged += OnDocumentChanged;
            // Status, discipline and aspect changes in the settings view model are routed here.
            // Other property names fall through without effect.
            NlcsSettingsViewModel.PropertyChanged += async (s, e) => await SettingsViewModel_PropertyChanged(e);
            // When a selector starts picking (isPicking true), its CanPick becomes false and every
            // other picker is reset to enabled. When picking ends, all pickers are enabled again.
            LayerSelector.PickToggled += (name, isPicking) => TogglePickers(name, !isPicking);
            SymbolSelector.PickToggled += (name, isPicking) => TogglePickers(name, !isPicking);
            HatchingSelector.PickToggled += (name, isPicking) => TogglePickers(name, !isPicking);
        }

        public INlcsSelector LayerSelector { get; }

        public INlcsSelector SymbolSelector { get; }

        public INlcsSelector HatchingSelector { get; }

        #region Commands

        public ICommand CommandEditTextOptions { get; set; }
        public ICommand CommandEditDimensionOptions { get; set; }
        public ICommand CommandEditMultileaderOptions { get; set; }
        public ICommand CommandUpdateStatus { get; set; }
        public ICommand CommandUpdateDiscipline { get; set; }
        public ICommand CommandUpdateAspect { get; set; }
        public ICommand CommandInsertText { get; set; }
        public ICommand CommandInsertDimension { get; set; }
        public ICommand CommandInsertMultileader { get; set; }
        public ICommand CommandPickText { get; set; }
        public ICommand CommandPickDimension { get; set; }
        public ICommand CommandPickMultileader { get; set; }
        public ICommand CommandUpdateScale { get; set; }
        public ICommand CommandUpdateTextHeight { get; set; }

        #endregion

        public INlcsSettingsViewModel NlcsSettingsViewModel { get; }

        /// <summary>
        /// Each setter raises a change notification on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public ILayerProperties? SelectedTextLayer
        {
            get => _selectedTextLayer;
            set
            {
                _selectedTextLayer = value;
                this.NotifyPropertyChanged(nameof(SelectedTextLayer));
            }
        }

        public ILayerProperties? SelectedDimensionLayer
        {
            get => _selectedDimensionLayer;
            set
            {
                _selectedDimensionLayer = value;
                this.NotifyPropertyChanged(nameof(SelectedDimensionLayer));
            }
        }

        public ILayerProperties? SelectedMultileaderLayer
        {
            get => _selectedMultileaderLayer;
            set
            {
                _selectedMultileaderLayer = value;
                this.NotifyPropertyChanged(nameof(SelectedMultileaderLayer));
            }
        }

        /// <summary>
        /// CommandInsertText's predicate reads this property.
        /// </summary>
        public ITextStyle? SelectedTextStyle
        {
            get => _selectedTextStyleName;
            set
            {
                _selectedTextStyleName = value;
                this.NotifyPropertyChanged(nameof(SelectedTextStyle));
            }
        }

        public IDimensionStyle? SelectedDimensionStyle
        {
            get => _selectedDimensionStyleName;
            set
            {
                _selectedDimensionStyleName = value;
                this.NotifyPropertyChanged(nameof(SelectedDimensionStyle));
            }
        }

        public IMultileaderStyle? SelectedMultileaderStyle
        {
            get => _selectedMultileaderStyleName;
            set
            {
                _selectedMultileaderStyleName = value;
                this.NotifyPropertyChanged(nameof(SelectedMultileaderStyle));
            }
        }

        /// <summary>
        /// Holds the main groups from the service without the entry keyed "ZZ". It becomes an empty
        /// dictionary when the service returns null.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>>? MainGroups { get; set; }

        /// <summary>
        /// The value is stored in NlcsSettings. The setter starts UpdateTextLayer on the thread
        /// pool and discards the task, so the layer and style may still be old when the setter
        /// returns.
        /// </summary>
        public string SelectedTextMainGroup
        {
            get => _nlcsSettings.TextMainGroupLastSelected;
            set
            {
                _nlcsSettings.TextMainGroupLastSelected = value;
                Task.Run(() => UpdateTextLayer()); //Update async since this does not need to block for the input
            }
        }

        public string SelectedDimensionMainGroup
        {
            get => _nlcsSettings.DimensionMainGroupLastSelected;
            set
            {
                _nlcsSettings.DimensionMainGroupLastSelected = value;
                Task.Run(() => UpdateDimensionLayer()); //Update async since this does not need to block for the input
            }
        }

        public string SelectedMultileaderMainGroup
        {
            get => _nlcsSettings.MultileaderMainGroupLastSelected;
            set
            {
                _nlcsSettings.MultileaderMainGroupLastSelected = value;
                Task.Run(() => UpdateMultileaderLayer()); //Update async since this does not need to block for the input
            }
        }

        /// <summary>
        /// Set and cleared only by UpdateNlcsAttributes. The getter lets bindings show that an
        /// update is running.
        /// </summary>
        public bool IsUpdatingLayers
        {
            get => _isUpdatingLayers;
            set
            {
                _isUpdatingLayers = value;
                this.NotifyPropertiesChanged(nameof(IsUpdatingLayers));
            }
        }

        /// <summary>
        /// Set and cleared only by UpdateStyleAttributes, around its whole transaction.
        /// </summary>
        public bool IsUpdatingStyles
        {
            get => _isUpdatingStyles;
            set
            {
                _isUpdatingStyles = value;
                this.NotifyPropertiesChanged(nameof(IsUpdatingStyles));
            }
        }

        #region Static Methods

        /// <summary>
        /// The only way to get an instance, because the constructor is private. It awaits
        /// Initialize, so main groups, default main groups and the first layer and style lookups
        /// are finished before the caller gets the view model.
        /// </summary>
        public static async Task<NlcsViewModel> Create
        (
            IDialogManager dialogManager,
            IDocumentManager documentManager,
            IViewModelFactory viewModelFactory,
            INlcsSettingsViewModel nlcsSettingsViewModel,
            INlcsService nlcsService,
            ICustomLibraryService customLibraryService,
            ISelectionHandler selectionHandler,
            INlcsSelector layerSelector,
            INlcsSelector symbolSelector,
            INlcsSelector hatchingSelector,
            GeneralSettings generalSettings,
            NlcsSettings nlcsSettings
            )
        {
            var viewModel = new NlcsViewModel(
                dialogManager,
                documentManager,
                viewModelFactory,
                nlcsSettingsViewModel,
                nlcsService,
                customLibraryService,
                selectionHandler,
                layerSelector,
                symbolSelector,
                hatchingSelector,
                generalSettings,
                nlcsSettings
            );

            await viewModel.Initialize();
            return viewModel;
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Makes the given layer current, with its color, linetype and lineweight. When
        /// updateSelection is true, it also moves the implied selection onto that layer, committing
        /// both steps together. It does nothing when the layer or the active document is null.
        /// </summary>
        private void ActivateSelectedLayer(ILayerProperties? layer, bool updateSelection)
        {
            var activeDocument = _documentManager.ActiveDocument;
            if (layer != null && activeDocument != null)
            {
                using (var transaction = activeDocument.StartTransaction(true))
                {
                    activeDocument.Database.SetCurrentLayer(transaction, layer.LayerName, layer.Color, layer.LineType, layer.LineWeight);
                    if (updateSelection)
                    {
                        foreach (var entity in activeDocument.Editor.SelectImplied(transaction))
                        {
                            entity.UpdateLayer(transaction, layer.LayerName);
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Walks the implied selection in one transaction. For each text, dimension or multileader,
        /// it asks the NLCS service for a changed copy of the entity's current style, writes that
        /// style into the document and points the entity at it. Block references are rescaled
        /// instead. A null height or scale is passed on as null. Errors are logged and not
        /// rethrown.
        /// </summary>
        private async Task UpdateStyleAttributes(TextHeight? textHeight = null, PlotScale? scale = null)
        {
            var activeDocument = _documentManager.ActiveDocument;
            // Returns silently while another style update runs. Overlapping calls, such as the
            // height event fired together with a command, are dropped and not queued.
            if (activeDocument != null && !IsUpdatingStyles)
            {
                IsUpdatingStyles = true;
                try
                {
                    using (var transaction = activeDocument.StartTransaction(true))
                    {
                        if (transaction != null)
                        {
                            foreach (var entity in activeDocument.Editor.SelectImplied(transaction))
                            {
                                if (entity is IText)
                                {
                                    var text = entity as IText;
                                    // Text uses the plot scale read from the document for each
                                    // entity, not the scale argument. Text is therefore restyled
                                    // even when only the height changed.
                                    var currentPlotScale = _generalSettings.GetThePlotScale(activeDocument, transaction);
                                    // The height is passed as a string, or as null when no height
                                    // was given.
                                    var textStyle = await _nlcsService.ChangeTextStyleSettings(text.TextStyle, textHeight?.ToString(), (int)currentPlotScale);
                                    if (textStyle != null)
                                    {
                                        // The style must exist in the document first, because its
                                        // record id is needed to restyle the text below.
                                        var textStyleTableRecordId = await activeDocument.SetTextStyle(textStyle);
                                        if (textStyleTableRecordId != null)
                                        {
                                            // Annotative styles multiply the scaled size by the
                                            // style scale and others use ScaledTextSize alone. The
                                            // result is in millimeters, as the text style's size,
                                            // and is converted to drawing units on the next line.
                                            var textSize = textStyle.Annotative ? textStyle.ScaledTextSize * textStyle.Scale : textStyle.ScaledTextSize;

                                            // Example: if the millimeter-to-document-unit factor
                                            // is 0.001 and textSize is 2.5, the entity gets a
                                            // height of 0.0025.
                                            var scaledTextsize = textSize * UnitHelper.GetConversionFactor(Units.Millimeters, activeDocument.Units);
                                            text.UpdateStyle(activeDocument.Database, transaction, (long)textStyleTableRecordId, scaledTextsize, textStyle.Annotative);
                                        }
                                    }

                                    // Only a height change moves text. The selected text layer is
                                    // made current and the text is placed on it, because the text
                                    // layer lookup depends on the height.
                                    if (textHeight != null)
                                    {
                                        if (!string.IsNullOrEmpty(SelectedTextLayer?.LayerName))
                                        {
                                            ActivateSelectedLayer(SelectedTextLayer, false);
                                            text.UpdateLayer(transaction, SelectedTextLayer?.LayerName);
                                        }
                                    }
                                    ;
                                }
                                else if (entity is IDimension)
                                {
                                    var dimension = entity as IDimension;
                                    // Dimensions and multileaders use the scale argument, and the
                                    // int? cast keeps a null scale null, unlike the plot scale
                                    // used for text.
                                    var dimensionStyle = await _nlcsService.ChangeDimensionStyleSettings(dimension.DimensionStyle, textHeight?.ToString(), (int?)scale);
                                    if (dimensionStyle != null)
                                    {
                                        // The style is written to the document before the entity
                                        // refers to it by StyleName.
                                        await activeDocument.SetDimensionStyle(dimensionStyle);
                                        dimension.UpdateStyle(transaction, dimensionStyle.StyleName, dimensionStyle.Annotative);
                                    }
                                    ;
                                }
                                else if (entity is IMultileader)
                                {
                                    var multileader = entity as IMultileader;
                                    var mleaderStyle = await _nlcsService.ChangeMultileaderStyleSettings(multileader.MultileaderStyle, textHeight?.ToString(), (int?)scale);
                                    if (mleaderStyle != null)
                                    {
                                        await activeDocument.SetMultileaderStyle(mleaderStyle);
                                        multileader.UpdateStyle(transaction, mleaderStyle.StyleName, mleaderStyle.Annotative);
                                    }
                                    ;
                                }
                                else if (entity is IBlockReference)
                                {
                                    var blockReference = entity as IBlockReference;
                                    // Block references change only when a scale was given. A
                                    // height-only update leaves them untouched.
                                    if (blockReference != null && scale != null)
                                    {
                                        var conversionFactor = UnitHelper.GetConversionFactor(Units.Meters, activeDocument.Units);
                                        // Example: if the meter-to-document-unit factor is 1000
                                        // and the scale's integer value is 50, Rescale receives
                                        // 50000.
                                        blockReference.Rescale(transaction, conversionFactor * (int)scale);
                                    }
                                }
                            }
                            // One commit covers every entity. An exception partway jumps to the
                            // catch and skips this commit.
                            transaction.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and not rethrown, so the command or event that called
                    // this finishes normally.
                    Logger.LogException(ex, "Updating style attributes has failed: {0}.");
                }
                finally
                {
                    // Clearing the flag in finally lets later updates run even after a failure.
                    IsUpdatingStyles = false;
                }
            }
        }

        /// <summary>
        /// For each selected entity, it derives a new layer name from the current one with the
        /// given status, discipline or aspect and moves the entity there. The NLCS service builds
        /// the name, using the custom-library overload when the layer is a library object.
        /// Afterwards the three selectors refresh their layer lists. Unset arguments reach the
        /// service as null.
        /// </summary>
        private async Task UpdateNlcsAttributes(NlcsStatus? status = null, NlcsDiscipline? discipline = null, NlcsAspect? aspect = null)
        {
            var doc = _documentManager.ActiveDocument;
            if (doc != null)
            {
                // When an update is already running, this call skips the entity update but still
                // refreshes the three selectors below. IsUpdatingLayers is reset in a finally
                // block.
                if (!IsUpdatingLayers)
                {
                    IsUpdatingLayers = true;
                    try
                    {
                    using (var transaction = doc.StartTransaction(true))
                    {
                        #region Update Entitites
                        foreach (var entity in doc.Editor.SelectImplied(transaction))
                        {
                            // The last dash-separated segment of the layer name is taken as the
                            // discipline code. Example: "X-Y-KZ" gives "KZ". A name without a dash
                            // gives the whole name, and a name ending in a dash gives an empty
                            // string.
                            var currentLayer = entity.Layer;

                            var discCode = currentLayer.Split('-').Last();
                            string aspectCode = string.Empty;
                            if (aspect.HasValue && !string.IsNullOrEmpty(discCode))
                            {
                                // Profile maps to "D" and Hidden to "N". Any other aspect
                                // gives an empty suffix, but the first character of the discipline
                                // code is still kept.
                                aspectCode =
                                    (
                                    aspect == NlcsAspect.Profile ? "D" :
                                    aspect == NlcsAspect.Hidden ? "N" :
                                    string.Empty
                                );
                                // Example: with discCode "KZ" and Profile, aspectCode becomes
                                // "KD". With any other unmapped aspect it becomes "K".
                                aspectCode = discCode.Substring(0, 1) + aspectCode;
                            }

                            // Looks up the full current layer name in the custom library. A match
                            // switches to the overload that also receives the library object.
                            var customLibraryObject = _customLibraryService.FindByName(currentLayer);
                            ILayerProperties? layerProperties = null;
                            if (customLibraryObject != null)
                            {
                                layerProperties = await _nlcsService.ChangeLayerSettings(customLibraryObject, currentLayer, status?.ToString(), discipline?.ToString(), aspectCode);
                            }
                            else
                            {
                                layerProperties = await _nlcsService.ChangeLayerSettings(currentLayer, status?.ToString(), discipline?.ToString(), aspectCode);
                            }

                            if (layerProperties != null)
                            {
                                // Each target layer becomes current in turn. After the loop, the
                                // layer of the last processed entity is the current one.
                                doc.Database.SetCurrentLayer(transaction, layerProperties.LayerName, layerProperties.Color, layerProperties.LineType, layerProperties.LineWeight);
                                entity.UpdateLayer(transaction, layerProperties.LayerName);
                            }
                            else
                            {
                                // Entities whose layer the service cannot rebuild stay where they
                                // are. The loop continues with the rest.
                                doc.Editor.WriteMessage("Layer with name " + currentLayer + " cannot be updated. Skipping.");
                            }
                        }

                        transaction.Commit();
                        #endregion
                    }
                    }
                    finally
                    {
                        IsUpdatingLayers = false;
                    }
                }

                // The selectors refresh even when the entity update was skipped because another
                // update was running.
                await LayerSelector.RefreshSelectionLayer();
                await SymbolSelector.RefreshSelectionLayer();
                await HatchingSelector.RefreshSelectionLayer();

            }
        }

        /// <summary>
        /// Makes the text layer current and starts text insertion. The font, scale, height, italic
        /// and annotative arguments come from the settings, and SelectedTextStyle serves only as a
        /// gate.
        /// </summary>
        private void InsertText()
        {
            if (SelectedTextLayer != null && SelectedTextStyle != null)
            {
                ActivateSelectedLayer(SelectedTextLayer, false);
                // ActiveDocument is read here without a null check of its own.
                _documentManager.ActiveDocument.InsertText(
                    _nlcsSettings.LastSelected_TextOptions_Font,
                    (int)_generalSettings.Scale,
                    _generalSettings.TextHeight.ToString(),
                    _nlcsSettings.LastSelected_TextOptions_Italic,
                    _generalSettings.UseAnnotativeScaling.GetValueOrDefault()
                );
            }
        }

        /// <summary>
        /// Rebuilds the dimension style from the current settings just before inserting and stores
        /// it in SelectedDimensionStyle. If the service returns null, the stored style becomes
        /// null, and CommandInsertDimension's predicate turns false.
        /// </summary>
        private async Task InsertDimension()
        {
            if (SelectedDimensionLayer != null && SelectedDimensionStyle != null)
            {
                ActivateSelectedLayer(SelectedDimensionLayer, false);
                var dimensionStyle = await _nlcsService.GetDimensionStyle(
                    _documentManager.ActiveDocument.Units,
                    (int)_generalSettings.Scale,
                    _generalSettings.TextHeight.ToString(),
                    _nlcsSettings.LastSelected_DimensionOptions_Italic,
                    _nlcsSettings.LastSelected_DimensionOptions_Arrow.ToString(),
                    _nlcsSettings.LastSelected_DimensionOptions_LeadingLines,
                    _nlcsSettings.LastSelected_DimensionOptions_DecimalsLinear,
                    _nlcsSettings.LastSelected_DimensionOptions_DecimalsAngle,
                    _generalSettings.UseAnnotativeScaling.GetValueOrDefault(),
                    _nlcsSettings.LastSelected_DimensionOptions_Font
                );

                SelectedDimensionStyle = dimensionStyle;
                _documentManager.ActiveDocument.InsertDimension(SelectedDimensionStyle);
            }
        }

        /// <summary>
        /// Same steps as InsertDimension but with multileader options, which have no leading-line
        /// or decimal settings.
        /// </summary>
        private async Task InsertMultileader()
        {
            if (SelectedMultileaderLayer != null && SelectedMultileaderStyle != null)
            {
                ActivateSelectedLayer(SelectedMultileaderLayer, false);
                var leaderStyle = await _nlcsService.GetMultileaderStyle(
                    _documentManager.ActiveDocument.Units,
                    (int)_generalSettings.Scale,
                    _generalSettings.TextHeight.ToString(),
                    _nlcsSettings.LastSelected_MultileaderOptions_Italic,
                    _nlcsSettings.LastSelected_MultileaderOptions_Arrow.ToString(),
                    _generalSettings.UseAnnotativeScaling.GetValueOrDefault(),
                    _nlcsSettings.LastSelected_MultileaderOptions_Font
                );

                SelectedMultileaderStyle = leaderStyle;
                _documentManager.ActiveDocument.InsertMultileader(SelectedMultileaderStyle);
            }
        }

        /// <summary>
        /// Loads the main groups with the three flags as given, drops the "ZZ" entry, and gives
        /// each empty saved main group the first remaining key. It then resolves all three layers
        /// and their styles.
        /// </summary>
        private async Task Initialize()
        {
            this.MainGroups = await _nlcsService.GetMainGroups(true, false, false);

            if (this.MainGroups != null)
            {
                // Where is deferred, so the filter runs again each time MainGroups is enumerated.
                this.MainGroups = this.MainGroups.Where(kvp => kvp.Key != "ZZ");

                // First throws InvalidOperationException if no entry remains after filtering,
                // which makes Create fail. Setting the property also starts a background lookup,
                // separate from the awaited ones below.
                if (string.IsNullOrEmpty(SelectedTextMainGroup)) { SelectedTextMainGroup = this.MainGroups.First().Key; }
                if (string.IsNullOrEmpty(SelectedDimensionMainGroup)) { SelectedDimensionMainGroup = this.MainGroups.First().Key; }
                if (string.IsNullOrEmpty(SelectedMultileaderMainGroup)) { SelectedMultileaderMainGroup = this.MainGroups.First().Key; }

                await UpdateTextLayer();
                await UpdateDimensionLayer();
                await UpdateMultileaderLayer();
            }
            else
            {
                // An empty dictionary gives bindings a non-null value. The saved main groups and
                // layers stay unresolved.
                this.MainGroups = new Dictionary<string, string>();
                Logger.LogAction(LogLevel.LogWarning, "Main groups could not be loaded.");
            }
        }

        /// <summary>
        /// Finds the text layer from the main group, the saved status and discipline, and the text
        /// height. If the layer is not found, the previous layer is kept. The style refresh runs
        /// either way.
        /// </summary>
        private async Task UpdateTextLayer()
        {
            var result = await _nlcsService.FindTextLayer(
                this.SelectedTextMainGroup,
                _nlcsSettings.StatusLastSelected.ToString(),
                _nlcsSettings.DisciplineLastSelected.ToString(),
                _generalSettings.TextHeight.ToString()
            );

            if (result != null && result.HasBeenFound)
            {
                this.SelectedTextLayer = result.Layer;
            }

            await UpdateTextStyle();
        }

        /// <summary>
        /// The dimension lookup takes no text height, so the dimension layer depends only on main
        /// group, status and discipline.
        /// </summary>
        private async Task UpdateDimensionLayer()
        {
            var result = await _nlcsService.FindDimensionLayer(
                this.SelectedDimensionMainGroup,
                _nlcsSettings.StatusLastSelected.ToString(),
                _nlcsSettings.DisciplineLastSelected.ToString()
            );

            if (result != null && result.HasBeenFound)
            {
                this.SelectedDimensionLayer = result.Layer;
            }

            await UpdateDimensionStyle();
        }

        private async Task UpdateMultileaderLayer()
        {
            var result = await _nlcsService.FindMultileaderLayer(
                this.SelectedMultileaderMainGroup,
                _nlcsSettings.StatusLastSelected.ToString(),
                _nlcsSettings.DisciplineLastSelected.ToString(),
                _generalSettings.TextHeight.ToString()
                );
            if (result != null && result.HasBeenFound)
            {
                this.SelectedMultileaderLayer = result.Layer;
            }

            await UpdateMultileaderStyle();
        }

        /// <summary>
        /// Does nothing without an active document, leaving the old style. The units come from the
        /// document database, and a null result from the service clears the style and disables
        /// CommandInsertText.
        /// </summary>
        private async Task UpdateTextStyle()
        {
            if (_documentManager.ActiveDocument != null)
            {
                var units = _documentManager.ActiveDocument.Database.Units;
                var style = await _nlcsService.GetTextStyle(
                    units,
                    (int)_generalSettings.Scale,
                    _generalSettings.TextHeight.ToString(),
                    _nlcsSettings.LastSelected_TextOptions_Italic,
                    _nlcsSettings.LastSelected_TextOptions_Font,
                    _generalSettings.UseAnnotativeScaling.GetValueOrDefault()
                );
                this.SelectedTextStyle = style;
            }
        }

        /// <summary>
        /// Builds the dimension style from the same settings InsertDimension uses, so the selected
        /// style matches what an insert would produce.
        /// </summary>
        private async Task UpdateDimensionStyle()
        {
            if (_documentManager.ActiveDocument != null)
            {
                var units = _documentManager.ActiveDocument.Database.Units;
                var style = await _nlcsService.GetDimensionStyle(
                        units,
                    (int)_generalSettings.Scale,
                    _generalSettings.TextHeight.ToString(),
                    _nlcsSettings.LastSelected_DimensionOptions_Italic,
                    _nlcsSettings.LastSelected_DimensionOptions_Arrow.ToString(),
                    _nlcsSettings.LastSelected_DimensionOptions_LeadingLines,
                    _nlcsSettings.LastSelected_DimensionOptions_DecimalsLinear,
                    _nlcsSettings.LastSelected_DimensionOptions_DecimalsAngle,
                    _generalSettings.UseAnnotativeScaling.GetValueOrDefault(),
                    _nlcsSettings.LastSelected_DimensionOptions_Font
                );
                this.SelectedDimensionStyle = style;
            }
        }

        /// <summary>
        /// Builds the multileader style from the multileader options, the general scale and height,
        /// and the annotative setting.
        /// </summary>
        private async Task UpdateMultileaderStyle()
        {
            if (_documentManager.ActiveDocument != null)
            {
                var units = _documentManager.ActiveDocument.Database.Units;
                var style = await _nlcsService.GetMultileaderStyle(
                        units,
                    (int)_generalSettings.Scale,
                    _generalSettings.TextHeight.ToString(),
                    _nlcsSettings.LastSelected_MultileaderOptions_Italic,
                    _nlcsSettings.LastSelected_MultileaderOptions_Arrow.ToString(),
                    _generalSettings.UseAnnotativeScaling.GetValueOrDefault(),
                    _nlcsSettings.LastSelected_MultileaderOptions_Font
                );
                this.SelectedMultileaderStyle = style;
            }
        }

        /// <summary>
        /// Only an explicit true result refreshes, so a false or null dialog result leaves
        /// everything as it was. Text refreshes layer and style, while dimensions and multileaders
        /// refresh only the style.
        /// </summary>
        private async Task EditTextOptions()
        {
            bool? result = _dialogManager.OpenDialog_NlcsStyleSettings(_viewModelFactory.CreateNlcsTextSettingsViewModel());
            if (result == true)
            {
                await UpdateTextLayer();
            }
        }

        private async Task EditDimensionOptions()
        {
            bool? result = _dialogManager.OpenDialog_NlcsStyleSettings(_viewModelFactory.CreateNlcsDimensionSettingsViewModel());
            if (result == true)
            {
                await UpdateDimensionStyle();
            }
        }

        private async Task EditMultileaderOptions()
        {
            bool? result = _dialogManager.OpenDialog_NlcsStyleSettings(_viewModelFactory.CreateNlcsMultileaderSettingsViewModel());
            if (result == true)
            {
                await UpdateMultileaderStyle();
            }
        }

        /// <summary>
        /// Updates selected entities with the changed status, discipline or aspect first. For
        /// status or discipline, it then re-resolves all three layers, because those lookups take
        /// both values. An aspect change does not touch the selected layers.
        /// </summary>
        private async Task SettingsViewModel_PropertyChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NlcsSettingsViewModel.StatusLastSelected))
            {
                await UpdateNlcsAttributes(status: NlcsSettingsViewModel.StatusLastSelected);
            }
            else if (e.PropertyName == nameof(NlcsSettingsViewModel.DisciplineLastSelected))
            {
                await UpdateNlcsAttributes(discipline: NlcsSettingsViewModel.DisciplineLastSelected);
            }
            else if (e.PropertyName == nameof(NlcsSettingsViewModel.AspectLastSelected))
            {
                await UpdateNlcsAttributes(aspect: NlcsSettingsViewModel.AspectLastSelected);
            }

            if (e.PropertyName == nameof(NlcsSettingsViewModel.StatusLastSelected) || e.PropertyName == nameof(NlcsSettingsViewModel.DisciplineLastSelected))
            {
                await UpdateTextLayer();
                await UpdateDimensionLayer();
                await UpdateMultileaderLayer();
            }
        }

        /// <summary>
        /// Disables the text picker, prompts for a text entity, and tries to find the entity's
        /// layer among the NLCS layers. On a hit, it takes the layer and looks up the text's style
        /// by name. On a miss, it prints a message. Finally it re-enables picking.
        /// </summary>
        private async Task PickText()
        {
            TogglePickers(nameof(IsPickEnabled_Text), false);
            var text = _selectionHandler.SelectEntity<IText>(Resource.GetTranslatedValueByKey("PromptMessages_SelectText"), Resource.GetTranslatedValueByKey("PromptMessages_InvalidSelection_Text"));
            if (text != null)
            {
                var result = await _nlcsService.FindLayerByName(text.Layer);
                if (result != null && result.HasBeenFound)
                {
                    var currentTextStyleName = text.TextStyle;
                    this.SelectedTextLayer = result.Layer;
                    // The style lookup may return null, and that disables CommandInsertText.
                    this.SelectedTextStyle = await _nlcsService.FindTextStyleByName(currentTextStyleName);
                }
                else
                {
                    // The translated message receives the layer name as its format argument.
                    string msg = string.Format(Resource.GetTranslatedValueByKey("PromptMessages_LayerNotFound"), text.Layer);
                    // Wrapping the message in newlines keeps it on its own line in the command
                    // line.
                    _documentManager.ActiveDocument.Editor.WriteMessage("\n" + msg + "\n");
                }
            }
            TogglePickers(nameof(IsPickEnabled_Text), true);
        }

        /// <summary>
        /// Same flow as PickText for a dimension, using the dimension's layer and style name.
        /// </summary>
        private async Task PickDimension()
        {
            TogglePickers(nameof(IsPickEnabled_Dimension), false);
            var dimension = _selectionHandler.SelectEntity<IDimension>(Resource.GetTranslatedValueByKey("PromptMessages_SelectDimension"), Resource.GetTranslatedValueByKey("PromptMessages_InvalidSelection_Dimension"));
            if (dimension != null)
            {
                var result = await _nlcsService.FindLayerByName(dimension.Layer);
                if (result != null && result.HasBeenFound)
                {
                    var currentDimensionStyleName = dimension.DimensionStyle;
                    this.SelectedDimensionLayer = result.Layer;
                    this.SelectedDimensionStyle = await _nlcsService.FindDimensionStyleByName(currentDimensionStyleName);
                }
                else
                {
                    string msg = string.Format(Resource.GetTranslatedValueByKey("PromptMessages_LayerNotFound"), dimension.Layer);
                    _documentManager.ActiveDocument.Editor.WriteMessage("\n" + msg + "\n");
                }
            }
            TogglePickers(nameof(IsPickEnabled_Dimension), true);
        }

        /// <summary>
        /// Same flow as PickText for a multileader, using the multileader's layer and style name.
        /// </summary>
        private async Task PickMultileader()
        {
            TogglePickers(nameof(IsPickEnabled_Multileader), false);
            var multileader = _selectionHandler.SelectEntity<IMultileader>(Resource.GetTranslatedValueByKey("PromptMessages_SelectMultileader"), Resource.GetTranslatedValueByKey("PromptMessages_InvalidSelection_Multileader"));
            if (multileader != null)
            {
                var result = await _nlcsService.FindLayerByName(multileader.Layer);
                if (result != null && result.HasBeenFound)
                {
                    var currentMultileaderStyleName = multileader.MultileaderStyle;
                    this.SelectedMultileaderLayer = result.Layer;
                    this.SelectedMultileaderStyle = await _nlcsService.FindMultileaderStyleByName(currentMultileaderStyleName);
                }
                else
                {
                    string msg = string.Format(Resource.GetTranslatedValueByKey("PromptMessages_LayerNotFound"), multileader.Layer);
                    _documentManager.ActiveDocument.Editor.WriteMessage("\n" + msg + "\n");
                }
            }
            TogglePickers(nameof(IsPickEnabled_Multileader), true);
        }

        /// <summary>
        /// Resets every picker to enabled and then applies newState only to the one named. An
        /// unknown name leaves all enabled. Example: ("IsPickEnabled_Text", false) leaves the three
        /// selectors and the dimension and multileader flags true, and the text flag false.
        /// </summary>
        private void TogglePickers(string toggleName, bool newState)
        {
            LayerSelector.CanPick = true;
            SymbolSelector.CanPick = true;
            HatchingSelector.CanPick = true;

            IsPickEnabled_Text = true;
            IsPickEnabled_Dimension = true;
            IsPickEnabled_Multileader = true;

            switch (toggleName)
            {
                // These literals must match the names the selectors pass through PickToggled.
                case "NlcsLayerSelector":
                    LayerSelector.CanPick = newState;
                    break;
                case "NlcsSymbolSelector":
                    SymbolSelector.CanPick = newState;
                    break;
                case "NlcsHatchingSelector":
                    HatchingSelector.CanPick = newState;
                    break;
                case (nameof(IsPickEnabled_Text)):
                    IsPickEnabled_Text = newState;
                    break;
                case (nameof(IsPickEnabled_Dimension)):
                    IsPickEnabled_Dimension = newState;
                    break;
                case (nameof(IsPickEnabled_Multileader)):
                    IsPickEnabled_Multileader = newState;
                    break;
            }

            // Notifications are raised only for the three flags here. The selectors' CanPick
            // values are set on the selector objects themselves.
            this.NotifyPropertiesChanged(nameof(IsPickEnabled_Text), nameof(IsPickEnabled_Dimension), nameof(IsPickEnabled_Multileader));
        }

        /// <summary>
        /// Uses the enum member's name as the telemetry type.
        /// </summary>
        private IDictionary<string, Func<object, object>> CreateTelemetryDefinitions(NlcsObjectBrowserType type)
        {
            return CreateTelemetryDefinitions(type.ToString());
        }

        /// <summary>
        /// Returns one Type entry whose function ignores its argument and always yields the fixed
        /// type string.
        /// </summary>
        private IDictionary<string, Func<object, object>> CreateTelemetryDefinitions(string type)
        {
            return new Dictionary<string, Func<object, object>>
            {
                {"Type", x => type}
            };
        }

        #region Events

        /// <summary>
        /// Starts the three lookups in parallel without awaiting them, so their order is not fixed.
        /// Each reads ActiveDocument when it reaches its style step.
        /// </summary>
        private void OnDocumentChanged()
        {
            Task.Run(() => UpdateTextLayer()); //Function runs async since this does not need to block for the input
            Task.Run(() => UpdateDimensionLayer()); //Function runs async since this does not need to block for the input
            Task.Run(() => UpdateMultileaderLayer()); //Function runs async since this does not need to block for the input
        }

        #endregion

        #endregion
    }
}
