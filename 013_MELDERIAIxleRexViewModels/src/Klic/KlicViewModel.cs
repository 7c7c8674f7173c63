/*
 * Drives the KLIC import panel. The user picks an XML file, and the KLIC service parses it on a
 * background task. The returned drawing, border and message details are kept in fields until the
 * insert command places them in the active document, with a progress dialog shown during the
 * insert. After an insert, a removal or a document switch, the messages loaded in the drawing are
 * fetched again and listed, each with zoom and remove commands. Inserting needs both loaded data
 * and a saved document. Document-change and save events re-raise those derived flags. The Include
 * switches read and write KlicSettings directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Klic
{
    public class KlicViewModel : ViewModelBase, IKlicViewModel
    {
        #region Properties
        
        private readonly IDocumentManager _documentManager;
        private readonly IKlicService _klicService;
        private readonly IDialogManager _dialogManager;
        private readonly KlicSettings _klicSettings;
        private readonly IMessageHandler _messageHandler;

        private string _selectedFilePath;
        /// <summary>
        /// This field and the message fields below are set only by a successful SendRequest and are
        /// read by InsertKlicData.
        /// </summary>
        private IDrawableEntity _border;
        private IDrawingModel _klicDrawing;
        private string _klicNumber;
        private string _klicMessageType;
        private string _klicMessageName;
        private string _klicFolder;

        public ICommand CommandOpenFile { get; set; }
        public ICommand CommandInsert { get; set; }
        public ICommand CommandZoomToMessage { get; set; }
        public ICommand CommandRemove { get; set; }

        public string SelectedFilePath
        {
            get => _selectedFilePath;
            set
            {
                _selectedFilePath = value;
                // SelectedFile is derived from this path, so it is notified as well.
                NotifyPropertiesChanged(nameof(SelectedFilePath), nameof(SelectedFile));

                if (!string.IsNullOrEmpty(SelectedFilePath))
                {
                    // Remembers the folder so that the next OpenFile starts there; for example,
                    // D:\Klic\a.xml stores D:\Klic.
                    _klicSettings.LastUsedFileLocation = Path.GetDirectoryName(SelectedFilePath);
                }
            }
        }

        public string SelectedFile
        {
            get
            {
                if (!string.IsNullOrEmpty(SelectedFilePath))
                {
                    return Path.GetFileName(SelectedFilePath);
                }
                return string.Empty;
            }
        }

        public IDrawingModel KlicDrawing
        {
            get => _klicDrawing;
            set
            {
                _klicDrawing = value; 
                NotifyPropertiesChanged(nameof(KlicDrawing));
            }
        }
        public string KlicNumber
        {
            get => _klicNumber;
            set
            {
                _klicNumber = value; 
                NotifyPropertiesChanged(nameof(KlicNumber));
            }
        }

        private bool _enableInsert;
        public bool IsDataLoaded
        {
            get => _enableInsert;
            set
            {
                _enableInsert = value;
                // CanInsert and ShowSaveMessage both depend on this flag, so they are refreshed
                // with it.
                NotifyPropertiesChanged(nameof(IsDataLoaded), nameof(CanInsert), nameof(ShowSaveMessage));
            }
        }

        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                NotifyPropertiesChanged(nameof(IsLoading));
            }
        }

        private IEnumerable<IKlicLayerMapping> _layers;
        public IEnumerable<IKlicLayerMapping> Layers
        {
            get => _layers;
            set
            {
                _layers = value;
                NotifyPropertiesChanged(nameof(Layers));
            }
        }

        private MultiThreadObservableCollection<IKlicMessageViewModel> _loadedMessages;

        public MultiThreadObservableCollection<IKlicMessageViewModel> LoadedMessages
        {
            get => _loadedMessages;
            set
            {
                _loadedMessages = value;
                NotifyPropertiesChanged(nameof(LoadedMessages), nameof(HasLoadedMessages));
            }
        }

        public bool HasLoadedMessages
        {
            // Returns false both when the collection is null and when it is empty.
            get { if (LoadedMessages != null) return LoadedMessages.Any(); return false; }
        }

        #region Settings

        public bool IncludeGeometry
        {
            // An unset (null) setting reads as true. Assigning writes straight into the shared
            // settings object.
            get => _klicSettings.IncludeGeometry ?? true;
            set => _klicSettings.IncludeGeometry = value;
        }

        public bool IncludeDimensions
        {
            get => _klicSettings.IncludeDimensions ?? true;
            set => _klicSettings.IncludeDimensions = value;
        }

        public bool IncludeAnnotations
        {
            get => _klicSettings.IncludeAnnotations ?? true;
            set => _klicSettings.IncludeAnnotations = value;
        }

        #endregion Settings

        /// <summary>
        /// IsDocumentSaved is queried on every read, not cached. The view only updates when one of
        /// these properties is notified: by IsDataLoaded, by a document change or by a completed
        /// save.
        /// </summary>
        public bool CanInsert => IsDataLoaded && IsDocumentSaved;

        public bool IsDocumentSaved => _documentManager.IsDocumentSaved();

        public bool ShowSaveMessage => !IsDocumentSaved && IsDataLoaded;

        private int _maxFileSize;
        public int MaxFileSize
        {
            get => _maxFileSize;
            private set
            {
                _maxFileSize = value;
                NotifyPropertiesChanged(nameof(MaxFileSize));
            }
        }

        #endregion Properties
        
        #region Constructors

        public KlicViewModel(IDocumentManager documentManager, IKlicService klicService, IDialogManager dialogManager, KlicSettings klicSettings, IMessageHandler messageHandler)
        {
            _documentManager = documentManager;
            _klicService = klicService;
            _dialogManager = dialogManager;
            _klicSettings = klicSettings;
            _messageHandler = messageHandler;

            CommandOpenFile = new RelayCommand(_ => OpenFile(), actionName: "KLIC - Open bestand");
            CommandInsert = new RelayCommand(_ => InsertKlicData(), actionName: "KLIC - Data invoegen");
            CommandZoomToMessage = new RelayCommand(m => ZoomTo((IKlicMessageViewModel)m), actionName: "KLIC - Zoom in");
            CommandRemove = new RelayCommand(m => Remove((IKlicMessageViewModel)m), actionName: "KLIC - Verwijder uit tekening");
            LoadedMessages = new MultiThreadObservableCollection<IKlicMessageViewModel>();
            _documentManager.ActiveDocumentChanged += OnDocumentChanged;

            // Runs without being awaited, so MaxFileSize stays 0 until the service answers, and
            // its notification is raised from a pool thread.
            Task.Run(async () =>
            {
                MaxFileSize = await _klicService.GetMaxFileSize();
            });
        }

        #endregion Constructors

        #region private methods

        private void OpenFile()
        {
            var folder = _klicSettings.LastUsedFileLocation;

            var filePath = _dialogManager.OpenFileBrowser("Open xml file", folder, "Text files (*.xml)|*.xml");

            if (!string.IsNullOrEmpty(filePath))
            {
                SelectedFilePath = filePath;
                // Picking a file starts parsing at once. An empty path from the dialog leaves the
                // previous file and data untouched.
                SendRequest();
            }
        }

        private void SendRequest()
        {
            if (!string.IsNullOrEmpty(SelectedFilePath))
            {
                // Clears the loaded flag first, so inserting is disabled while the new file is
                // being parsed.
                IsDataLoaded = false;
                IsLoading = true;

                // Runs on the thread pool, so every property set below raises its notification off
                // the UI thread.
                Task.Run(async () =>
                {
                    var response = await _klicService.GetKlicData(SelectedFilePath);

                    if (response == null)
                    {
                        // On a null response the user gets the failure message, and IsDataLoaded
                        // stays false from above.
                        _messageHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "Klic_RequestFailed");
                        IsLoading = false;
                    }
                    else
                    {
                        KlicDrawing = response.Drawing;
                        _border = response.Border;
                        KlicNumber = response.KlicNumber;
                        _klicMessageName = response.KlicberichtName;
                        _klicMessageType = response.KlicType;
                        _klicFolder = Path.GetDirectoryName(SelectedFilePath);
                        // Set only after the drawing, border and message details are stored, so an
                        // enabled insert never sees half-filled fields.
                        IsDataLoaded = true;
                        IsLoading = false;
                        Layers = response.Mappings;
                    }
                });
            }
        }

        private void InsertKlicData()
        {
            // The command has no can-execute check, so this guard repeats CanInsert, testing
            // KlicDrawing in place of IsDataLoaded.
            if (KlicDrawing != null && IsDocumentSaved)
            {
                _dialogManager.ShowProgressAsync(async p =>
                {
                    // The progress reporter p from the dialog is passed through to the service.
                    var response = await _klicService.InsertKlicData(_border, KlicDrawing, _klicMessageName, _klicMessageType, KlicNumber, _klicFolder, p);
                    if (response != null)
                    {
                        GetLoadedMessages();
                        // Covers the case where GetLoadedMessages kept the old collection, since
                        // only replacing it raises this notification.
                        NotifyPropertyChanged(nameof(HasLoadedMessages));
                    }
                });
            }
        }

        /// <summary>
        /// Replaces the whole collection. With no active document, or a null result from the
        /// service, the previous list is kept.
        /// </summary>
        private void GetLoadedMessages()
        {
            var doc = _documentManager.ActiveDocument;
            if (doc != null)
            {
                var klicMessages = _klicService.GetLoadedKlicMessages();
                if (klicMessages != null)
                {
                    LoadedMessages = new MultiThreadObservableCollection<IKlicMessageViewModel>(klicMessages.Select(x => new KlicMessageViewModel(x)));
                }
            }
        }

        private void Remove(IKlicMessageViewModel klicMessage)
        {
            _klicService.Remove(klicMessage.Message);
            // Refreshes the list so the removed message disappears from it.
            GetLoadedMessages();
        }

        private void ZoomTo(IKlicMessageViewModel klicMessage)
        {
            var doc = _documentManager.ActiveDocument;
            if (doc != null)
            {
                // Keeps at most one selected message: every entry is cleared before the target is
                // marked.
                foreach (IKlicMessageViewModel loadedMessage in LoadedMessages)
                {
                    loadedMessage.IsSelected = false;
                }

                klicMessage.IsSelected = true;
                _documentManager.ZoomTo(klicMessage.Border, true);
            }
        }

        private void OnDocumentChanged()
        {
            // The newly active document may have a different saved state, so the insert flags are
            // re-evaluated.
            NotifyPropertiesChanged(nameof(IsDocumentSaved), nameof(ShowSaveMessage), nameof(CanInsert));
            GetLoadedMessages();
            if (_documentManager.ActiveDocument != null)
            {
                // Database_SaveComplete unsubscribes itself, so each activation observes one save
                // of that document.
                _documentManager.ActiveDocument.Database.SaveComplete += Database_SaveComplete;
            }
        }

        private void Database_SaveComplete()
        {
            NotifyPropertiesChanged(nameof(IsDocumentSaved), nameof(ShowSaveMessage), nameof(CanInsert));
            // Unsubscribes from the database of whichever document is active when the save
            // completes.
            _documentManager.ActiveDocument.Database.SaveComplete -= Database_SaveComplete;
        }

        #endregion private methods
    }
}
