/*
 * Edits a custom hatching entry for the custom library. The user picks a .pat pattern file, and
 * the library service writes a temporary copy named after the NLCS-derived full name. An image of
 * that pattern is rendered into the images Temp folder for preview. Whenever the full name
 * changes, RefreshNameAsync replaces the temporary pattern copy with one under the new name.
 * SaveAndClose moves the temporary pattern and image into the library's hatchings and images
 * folders as FullName.pat and FullName.png before the base save runs, while Close deletes any
 * temporary files still tracked.
 */
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using System.Collections.Generic;
using System.Linq;
using MELDERIA.Desktop.Common.Models;
using System;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using System.IO;
using MELDERIA.IxleRex.Core.Models.CustomLibrary;

namespace MELDERIA.IxleRex.ViewModels.Nlcs
{
    public class CustomHatchingViewModel
        : CustomInsertViewModel, ICustomInsertViewModel
    {
        /// <summary>
        /// Upper bound for FullName.Length, used by ValidateNameLength and inserted into the
        /// max-length message in the constructor: a 29-character name passes and a 30-character
        /// name fails.
        /// </summary>
        private const int _maximumHatchNameLength = 29;

        /// <summary>
        /// Paths of the temporary preview image and pattern copy, each named after FullName at the
        /// moment it was created; both stay null until first set, which the removal helpers check
        /// before deleting.
        /// </summary>
        private string _temporaryPreviewFile;
        private string _temporaryHatchFile;

        public CustomHatchingViewModel(
            ICustomLibraryService customLibraryService,
            INlcsService nlcsService,
            IDocumentManager documentManager,
            IDialogManager dialogManager,
            IImageUtils imageUtils,
            ILanguageResourceManager languageResourceManager,
            IViewModelFactory viewModelFactory,
            MELDERIA.IxleRex.Core.Interfaces.ICustomInsert customSymbol,
            bool isNew,
            bool isReadOnly)
            : base(customLibraryService, nlcsService, documentManager, dialogManager, imageUtils, languageResourceManager, viewModelFactory, customSymbol, MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.NlcsRecordType.Hatching, isNew, isReadOnly)
        {
            CommandOpenFile = new RelayCommand(_ => OpenHatchFile());
            CommandRefreshPreview = new RelayCommand(_ => RefreshPreview());

            // Read-only instances never pick a file, so the preview is loaded from the image
            // already stored on the model. The base constructor has already run RefreshNameAsync
            // before this body, while both temp paths were still null.
            if (isReadOnly)
            {
                SetPreview(PreviewImageUrl);
            }

            // Initialisation
            InvalidNameLength_ReasonPhrase = string.Format(_languageResourceManager.GetTranslatedTextValue("Nlcs", "CustomObject", "InvalidName", "MaxLengthExceeded"), _maximumHatchNameLength);
        }

        public override IBlockPreview? SelectedBlock { get; set; }
        public override IEnumerable<IBlockPreview>? Blocks { get; protected set; }

        public override string FullNameHeader => _languageResourceManager.GetTranslatedTextValue("Nlcs", "CustomObject", "Hatching", "FullName");
        public override bool ShowSymbolPreview => false;

        public override bool ShowHatchingPreview => true;

        public string PreviewImageUrl
        {
            get => _customInsert.PreviewImageUrl;
            // Setting this records the path on the model, and reloads the preview bitmap only when
            // the file exists; an empty or missing path updates the model but leaves the old
            // Preview shown.
            set
            {
                _customInsert.SetPreviewImage(value);

                NotifyPropertiesChanged(nameof(PreviewImageUrl));

                // Load image
                if (!string.IsNullOrEmpty(value) && File.Exists(value))
                {
                    SetPreview(value);
                }
            }
        }

        public override void SaveAndClose()
        {
            if (IsValid)
            {
                // Save pattern file
                string storedHatchFile = Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.HatchingsSubFolder, $"{FullName}.pat");

                // File.Move throws when the destination already exists, so a stored pattern with
                // this full name is deleted first to let the new one take its place.
                if (File.Exists(storedHatchFile))
                {
                    File.Delete(storedHatchFile);
                }

                System.IO.File.Move(_temporaryHatchFile, storedHatchFile);

                // Both temp files are named after FullName when created, so differing names mean
                // the name changed after the preview was made; re-rendering writes the png under
                // the current name so it matches FullName.pat.
                if (Path.GetFileNameWithoutExtension(_temporaryHatchFile) != Path.GetFileNameWithoutExtension(_temporaryPreviewFile))
                {
                    RefreshPreview();
                }

                // Save image file
                string storedImageFile = Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.ImagesSubFolder, $"{FullName}.png");

                if (File.Exists(storedImageFile))
                {
                    File.Delete(storedImageFile);
                }

                System.IO.File.Move(_temporaryPreviewFile, storedImageFile);
                _customInsert.SetPreviewImage(storedImageFile);

                // The base save finds FullName.png already on disk, so it keeps this image rather
                // than writing a thumbnail (GetThumbnail returns null here anyway).
                base.SaveAndClose();
            }
        }
        /// <summary>
        /// Empties the Temp subfolders of both the hatchings and images folders, including files
        /// not tracked by this instance; Directory.GetFiles throws if either folder is missing.
        /// </summary>
        public void ClearTemporaryFolders()
        {
            string hatchFilesFolder = Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.HatchingsSubFolder, CustomLibrary.TempSubFolder);
            string imageFilesFolder = Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.ImagesSubFolder, CustomLibrary.TempSubFolder);

            IEnumerable<string> filesToDelete = Directory.GetFiles(hatchFilesFolder).Concat(Directory.GetFiles(imageFilesFolder));

            if (filesToDelete.Any())
            {
                foreach (string filePath in filesToDelete)
                {
                    File.Delete(filePath);
                }
            }
        }
        /// <summary>
        /// Temporary copies are deleted before the base close, so an abandoned edit leaves none of
        /// this instance's files in the Temp folders.
        /// </summary>
        public override void Close()
        {
            // Remove temporary files
            RemoveTemporaryFiles();

            base.Close();
        }

        // Private
        protected override ImageSource? GetThumbnail() => null;
        protected override void LoadFile()
        {
            // Not used for hatchings
        }
        /// <summary>
        /// Runs synchronously through the base RefreshName whenever status, a flag or a sub-object
        /// row changes. Nothing happens until every row is valid, and a missing status is sent as
        /// an empty string.
        /// </summary>
        protected override async Task RefreshNameAsync()
        {
            if (SubObjects.All(x => x.IsValid))
            {
                // Get name from NLCS service
                string nlcsName =
                    await _nlcsService.GetCustomHatchingName(
                        Status?.ToString() ?? string.Empty,
                        _customInsert.Bib,
                        _customInsert.Name,
                        _customInsert.SubObject01,
                        _customInsert.SubObject02,
                        _customInsert.SubObject03,
                        _customInsert.SubObject04,
                        _customInsert.SubObject05,
                        _customInsert.SubObject06,
                        IsScalable,
                        IsIntersection,
                        IsMillimeterTemplate);

                FullName = nlcsName;

                Validate();

                if (IsValid)
                {
                    // The previous temp pattern is named after the old FullName, so it is deleted
                    // before a new copy is written under the current name; otherwise stale copies
                    // would collect in the Temp folder.
                    if (!string.IsNullOrEmpty(_temporaryHatchFile) &&
                        File.Exists(_temporaryHatchFile))
                    {
                        File.Delete(_temporaryHatchFile);
                    }

                    UpdateTemporaryHatchFile();
                }
            }
        }
        protected override void Validate()
        {
            base.Validate();
            if (IsValid)
            {
                IsValid_FullNameLength = ValidateNameLength();
            }
        }
        protected override bool ValidateNameLength() => FullName.Length <= _maximumHatchNameLength;
        /// <summary>
        /// A cancelled dialog returns an empty path and changes nothing. Otherwise the base
        /// LoadedFile setter stores and validates the path, and the old temp pattern is swapped for
        /// a new copy under the current FullName before the preview is re-rendered from it.
        /// </summary>
        private void OpenHatchFile()
        {
            var startFolder = _customLibraryService.LibraryFolder;
            var filePath = _dialogManager.OpenFileBrowser(_languageResourceManager.GetTranslatedTextValue("Nlcs", "CustomObject", "Hatching", "ChooseFile"), startFolder, "Pattern files (*.pat)|*.pat");

            if (!string.IsNullOrEmpty(filePath))
            {
                LoadedFile = filePath;

                // Remove temp file
                RemoveTemporaryHatchFile();

                UpdateTemporaryHatchFile();
                RefreshPreview();
            }
        }

        private void RefreshPreview()
        {
            // Remove temp file
            RemoveTemporaryImage();

            // Create preview image
            _temporaryPreviewFile = Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.ImagesSubFolder, "Temp", $"{FullName}.png");
            // Renders the pattern into the temp png with 20 and 20 as the size arguments; on
            // failure PreviewImageUrl and the shown Preview keep their previous values.
            bool success = _imageUtils.SaveHatchImage(_temporaryPreviewFile, FullName, 20d, 20d);

            if (success)
            {
                PreviewImageUrl = _temporaryPreviewFile;
            }
        }
        private void SetPreview(string imagePath)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad reads the whole image into memory during EndInit, so the file is not held
            // open and the temp png can later be moved or deleted; IgnoreImageCache makes a png
            // rewritten at the same path show its new content.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmapImage.UriSource = new Uri(imagePath);
            bitmapImage.EndInit();
            Preview = bitmapImage;
        }
        private void RemoveTemporaryFiles()
        {
            // Hatch file
            RemoveTemporaryHatchFile();

            // Image file
            RemoveTemporaryImage();
        }
        private void RemoveTemporaryHatchFile()
        {
            if (!string.IsNullOrEmpty(_temporaryHatchFile) &&
                File.Exists(_temporaryHatchFile))
            {
                File.Delete(_temporaryHatchFile);
            }
        }
        private void RemoveTemporaryImage()
        {
            if (!string.IsNullOrEmpty(_temporaryPreviewFile) &&
                File.Exists(_temporaryPreviewFile))
            {
                File.Delete(_temporaryPreviewFile);
            }
        }
        private void UpdateTemporaryHatchFile()
        {
            // The path recorded below, built from the current FullName, is the one SaveAndClose
            // moves and the removal helpers delete.
            _customLibraryService.SaveHatchingFile(_customInsert, LoadedFile, true);
            _temporaryHatchFile = System.IO.Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.HatchingsSubFolder, CustomLibrary.TempSubFolder, $"{FullName}.pat");
        }
    }
}
