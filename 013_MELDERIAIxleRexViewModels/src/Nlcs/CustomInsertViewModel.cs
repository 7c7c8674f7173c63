/*
 * Shared editing logic for a custom library insert, from which the hatching view model derives.
 * Properties read and write through to the wrapped ICustomInsert model, and changes to status, the
 * three flags or a sub-object row call RefreshName. RefreshName blocks until the subclass's
 * RefreshNameAsync has rebuilt FullName. Up to six sub-object rows are kept, each bound to one
 * fixed SubObject01–06 slot of the model; a new empty row is added when the last row is used, and
 * clearing a row shifts later values up. IsValid combines row validity, a selected file and the
 * name-length check, and it gates SaveAndClose.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Models.CustomLibrary;
using System;
using System.Linq;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Core.Enumerations;
using System.Collections;

namespace MELDERIA.IxleRex.ViewModels.Nlcs
{
    public abstract class CustomInsertViewModel
        : CustomLibraryObjectViewModel, ICustomInsertViewModel
    {
        protected readonly ICustomLibraryService _customLibraryService;
        protected readonly IDocumentManager _documentManager;
        protected readonly IDialogManager _dialogManager;
        protected readonly IImageUtils _imageUtils;
        /// <summary>
        /// The model being edited; most public properties are thin wrappers over it, so edits reach
        /// it immediately rather than only on save.
        /// </summary>
        protected readonly ICustomInsert _customInsert;

        private bool _showFullDrawing;
        private bool _showBlocksInDrawing;

        private bool _isValid_SelectedFile;
        private ImageSource _preview;

        /// <summary>
        /// Starts true so an insert is not rejected on length before any name has been built.
        /// </summary>
        private bool _isValid_FullNameLength;

        private NlcsStatus? _status;

        // Properties
        public abstract IBlockPreview? SelectedBlock { get; set; }
        public abstract IEnumerable<IBlockPreview>? Blocks { get; protected set; }
        public abstract string FullNameHeader { get; }
        public abstract bool ShowSymbolPreview { get; }
        public abstract bool ShowHatchingPreview { get; }

        // Abstract methods
        protected abstract void LoadFile();
        protected abstract ImageSource? GetThumbnail();
        protected abstract bool ValidateNameLength();
        protected abstract Task RefreshNameAsync();

        // ctor
        public CustomInsertViewModel(
            ICustomLibraryService customLibraryService,
            INlcsService nlcsService,
            IDocumentManager documentManager,
            IDialogManager dialogManager,
            IImageUtils imageUtils,
            ILanguageResourceManager languageResourceManager,
            IViewModelFactory viewModelFactory,
            ICustomInsert customInsert,
            NlcsRecordType type,
            bool isNew,
            bool isReadOnly) : base(nlcsService, languageResourceManager, viewModelFactory, type, isNew, isReadOnly)
        {
            _customLibraryService = customLibraryService;
            _documentManager = documentManager;
            _dialogManager = dialogManager;
            _imageUtils = imageUtils;
            _customInsert = customInsert;

            // Properties
            _showFullDrawing = true;
            _showBlocksInDrawing = false;
            _isValid_FullNameLength = true;

            // Commands
            CommandClearStatus = new RelayCommand(_ => Status = null);

            // Statuses
            Statuses = Enum.GetValues(typeof(NlcsStatus)).Cast<NlcsStatus>();

            // Sub objects
            SubObjects = [];
            // Rows are created before LoadFile and RefreshName because subclass RefreshNameAsync
            // overrides read SubObjects; those overrides run here, before the subclass constructor
            // body.
            InitializeSubObjects();

            if (!string.IsNullOrEmpty(customInsert.FilePath))
            {
                LoadFile();
            }

            // Refresh name
            RefreshName();
        }

        // Interface properties/commands
        public ICommand CommandClearStatus { get; set; }
        public ICommand CommandOpenFile { get; set; }
        public ICommand CommandRefreshPreview { get; set; }

        public string LoadedFile
        {
            get => _customInsert.FilePath;
            protected set
            {
                // Empty or non-existent paths are ignored silently, leaving the previous file and
                // validation state as they were; an accepted path is validated before the subclass
                // loads it.
                if (!string.IsNullOrEmpty(value) && File.Exists(value))
                {
                    _customInsert.FilePath = value;
                    Validate();
                    LoadFile();

                    NotifyPropertiesChanged(nameof(LoadedFile));
                }
            }
        }
        public ImageSource Preview
        {
            get => _preview;
            protected set
            {
                _preview = value;
                NotifyPropertiesChanged(nameof(Preview));
            }
        }
        public bool ShowFullDrawing
        {
            get => _showFullDrawing;
            set
            {
                _showFullDrawing = value;
                Validate();

                NotifyPropertiesChanged(nameof(ShowFullDrawing));
            }
        }
        public bool ShowBlocksInDrawing
        {
            get => _showBlocksInDrawing;
            set
            {
                _showBlocksInDrawing = value;
                Validate();

                NotifyPropertiesChanged(nameof(ShowBlocksInDrawing));
            }
        }

        public string ObjectName
        {
            get => _customInsert.Name;
            set
            {
                _customInsert.Name = value;
            }
        }
        public ObservableCollection<ISubObject> SubObjects { get; set; }
        public string LayerName { get; set; }

        /// <summary>
        /// Computed on every read. Within this class a change notification for IsValid is raised
        /// only from the IsValid_SelectedFile setter.
        /// </summary>
        public bool IsValid => SubObjects.All(x => x.IsValid) && IsValid_SelectedFile && IsValid_FullNameLength;
        public bool IsValid_SelectedFile
        {
            get => _isValid_SelectedFile;
            set
            {
                _isValid_SelectedFile = value;
                NotifyPropertiesChanged(nameof(IsValid_SelectedFile), nameof(IsValid));
            }
        }

        public string FullName
        {
            get => _customInsert.FullName;
            set
            {
                _customInsert.UpdateName(value);
                NotifyPropertiesChanged(nameof(FullName));
            }
        }

        public IEnumerable<NlcsStatus> Statuses { get; }
        public NlcsStatus? Status
        {
            get => _status;
            set
            {
                _status = value;
                // The name is rebuilt before Status is announced, so listeners see the new status
                // with FullName already updated.
                RefreshName();

                NotifyPropertiesChanged(nameof(Status));
            }
        }

        public bool IsScalable
        {
            get => _customInsert.IsScalable;
            set
            {
                _customInsert.IsScalable = value;
                RefreshName();
            }
        }
        public bool IsIntersection
        {
            get => _customInsert.IsIntersection;
            set
            {
                _customInsert.IsIntersection = value;
                RefreshName();
            }
        }
        public bool IsMillimeterTemplate
        {
            get => _customInsert.IsMillimeterTemplate;
            set
            {
                _customInsert.IsMillimeterTemplate = value;
                RefreshName();
            }
        }

        public bool IsValid_FullNameLength
        {
            get => _isValid_FullNameLength;
            protected set
            {
                _isValid_FullNameLength = value;
                NotifyPropertiesChanged(nameof(IsValid_FullNameLength));
            }
        }
        public string InvalidNameLength_ReasonPhrase { get; protected set; }

        /// <summary>
        /// Writes or reuses the FullName.png preview and then runs the base save; while IsValid is
        /// false nothing happens at all.
        /// </summary>
        public override void SaveAndClose()
        {
            if (IsValid)
            {
                SaveImageFile();
                base.SaveAndClose();
            }
        }

        // Private
        protected virtual void Validate()
        {
            // A file counts as selected as soon as the model has a non-empty FilePath; whether
            // that file exists is checked only when LoadedFile is set.
            IsValid_SelectedFile = !string.IsNullOrEmpty(LoadedFile);

            foreach (var subObject in SubObjects)
            {
                subObject.Validate();
            }
        }
        /// <summary>
        /// Runs the async name refresh on a thread-pool thread and blocks the caller until it
        /// finishes, so setters return with FullName already updated; an exception from
        /// RefreshNameAsync is rethrown here.
        /// </summary>
        private void RefreshName() => Task.Run(RefreshNameAsync).GetAwaiter().GetResult();
        /// <summary>
        /// An existing FullName.png is kept as it is, and only when none exists is the subclass
        /// thumbnail encoded; the model's preview path is set to that file either way.
        /// </summary>
        private void SaveImageFile()
        {
            string imageFilesFolder = Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.ImagesSubFolder);
            if (!Directory.Exists(imageFilesFolder))
            {
                Directory.CreateDirectory(imageFilesFolder);
            }

            string imageFilePath = Path.Combine(imageFilesFolder, FullName + ".png");
            if (!File.Exists(imageFilePath))
            {
                SaveImageFile(GetThumbnail(), imageFilePath);
            }

            _customInsert.SetPreviewImage(imageFilePath);
        }
        /// <summary>
        /// A null thumbnail writes no file. FileMode.Create truncates any file already at the path,
        /// and the source is encoded as a single PNG frame.
        /// </summary>
        private void SaveImageFile(ImageSource source, string imageFilePath)
        {
            if (source != null)
            {
                using var stream = new FileStream(imageFilePath, FileMode.Create);

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source as BitmapSource));
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// Row n (1-based) is bound to model slot SubObject0n through getter and setter delegates
        /// that upper-case the input, so row 3 always reads and writes SubObject03. Once six rows
        /// exist, the call returns without adding a row.
        /// </summary>
        private void AddSubObject()
        {
            int count = SubObjects.Count + 1;

            Func<string> getValueFunc;
            Action<string> setValueFunc;
            switch (count)
            {
                case 1:
                    getValueFunc = () => _customInsert.SubObject01;
                    setValueFunc = value => _customInsert.SubObject01 = value.ToUpper();
                    break;
                case 2:
                    getValueFunc = () => _customInsert.SubObject02;
                    setValueFunc = value => _customInsert.SubObject02 = value.ToUpper();
                    break;
                case 3:
                    getValueFunc = () => _customInsert.SubObject03;
                    setValueFunc = value => _customInsert.SubObject03 = value.ToUpper();
                    break;
                case 4:
                    getValueFunc = () => _customInsert.SubObject04;
                    setValueFunc = value => _customInsert.SubObject04 = value.ToUpper();
                    break;
                case 5:
                    getValueFunc = () => _customInsert.SubObject05;
                    setValueFunc = value => _customInsert.SubObject05 = value.ToUpper();
                    break;
                case 6:
                    getValueFunc = () => _customInsert.SubObject06;
                    setValueFunc = value => _customInsert.SubObject06 = value.ToUpper();
                    break;
                default:
                    return;
            }

            // ValidateRow, AddRow and ClearRow are referenced only here, so they run only when a
            // row invokes them.
            var subObject = new SubObject(getValueFunc, setValueFunc, ValidateRow, RefreshName, AddRow, ClearRow, false);

            SubObjects.Add(subObject);
        }
        private void SetCanBeRemoved()
        {
            for (int i = 0; i < SubObjects.Count; i++)
            {
                // Every row but the last can be removed, and at six rows the last can too. For
                // example, with three rows the flags are true, true, false, and with six rows they
                // are all true.
                SubObjects[i].CanRemove = i < SubObjects.Count - 1 || SubObjects.Count == 6;
            }
        }

        private void ValidateRow(ISubObject subObject)
        {
            // The last row is the trailing input row and may stay empty, while earlier rows are
            // validated with empty input not allowed; the name-length flag is also recomputed on
            // every row check.
            bool isAllowEmpty = SubObjects.Last() == subObject;

            subObject.IsValid = ValidateInput(subObject.Value, isAllowEmpty);
            subObject.InvalidReasonPhrase = InvalidName_ReasonPhrase;
            IsValid_FullNameLength = ValidateNameLength();
        }
        private void AddRow(ISubObject subObject)
        {
            // Only using the last row appends a new empty row; edits to earlier rows never change
            // the row count.
            if (subObject == SubObjects.Last())
            {
                AddSubObject();
                SetCanBeRemoved();
            }
        }
        /// <summary>
        /// Rows are tied to fixed model slots, so clearing a row shifts each later row's value,
        /// validity and reason up one place instead of removing that row. For example, rows B, C
        /// and an empty trailing row with the first one cleared become C and an empty row, because
        /// the old last row is emptied and then removed. Clearing the last row only empties it and
        /// keeps it.
        /// </summary>
        private void ClearRow(ISubObject subObject)
        {
            int index = SubObjects.IndexOf(subObject);
            int count = SubObjects.Count;

            ISubObject lastUpdatedItem = subObject;
            bool objectRemoved = false;
            for (int i = index + 1; i < count; i++)
            {
                objectRemoved = true;
                var nextItem = SubObjects[i];
                lastUpdatedItem.Update(nextItem.Value, nextItem.IsValid, nextItem.InvalidReasonPhrase);
                lastUpdatedItem = nextItem;
            }

            lastUpdatedItem.Update(string.Empty, true, string.Empty);
            if (objectRemoved)
            {
                SubObjects.RemoveAt(count - 1);
            }

            RefreshName();
            SetCanBeRemoved();
        }

        /// <summary>
        /// Always creates one row, then one more for each leading non-empty slot, stopping at the
        /// first empty one. With SubObject01 and 02 filled there are three rows, the third empty
        /// for new input, and slots after a gap get no row. With 01 to 05 filled there are six
        /// rows, the cap.
        /// </summary>
        private void InitializeSubObjects()
        {
            AddSubObject();

            if (!string.IsNullOrEmpty(_customInsert.SubObject01))
            {
                AddSubObject();
                if (!string.IsNullOrEmpty(_customInsert.SubObject02))
                {
                    AddSubObject();
                    if (!string.IsNullOrEmpty(_customInsert.SubObject03))
                    {
                        AddSubObject();
                        if (!string.IsNullOrEmpty(_customInsert.SubObject04))
                        {
                            AddSubObject();
                            if (!string.IsNullOrEmpty(_customInsert.SubObject05))
                            {
                                AddSubObject();
                            }
                        }
                    }
                }
            }
        }
    }
}
