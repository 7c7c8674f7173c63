/*
 * Represents one entry in an NLCS object browser, wrapping either a layer or an insert (symbol or
 * hatching) chosen by the browser type, and exposes its display name, main group and preview
 * image. The constructor subscribes to the settings view model, and a change of status, discipline
 * or aspect reloads the layer. For custom layers the reload builds the layer from the custom
 * library entry; otherwise the NLCS service fetches it. Each layer change reloads the preview
 * synchronously, from disk when the path exists and otherwise from the web. Dispose removes the
 * subscription, but only while MayDispose is true.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Constants;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models.CustomLibrary;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using MELDERIA.IxleRex.ViewModels.Enumerations;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

public class SelectableNlcsItem : ViewModelBase, IDisposable, ISelectableNlcsItem
{
    private readonly INlcsService _nlcsService;
    private readonly ICustomLibraryService _customLibraryService;
    private readonly INlcsSettingsViewModel _nlcsSettingsViewModel;
    /// <summary>
    /// Fallback main group used by MainGroup and LoadLayerInfo when Layer is null.
    /// </summary>
    private readonly string _mainGroupKey;
    /// <summary>
    /// Selects whether names and preview paths come from the layer (Layer) or the insert (any other
    /// type), and drives the type code and folder lookup.
    /// </summary>
    private readonly NlcsObjectBrowserType _type;
    private readonly bool _isCustomLayer;
    private readonly bool _isCustomInsert;
    private readonly IImageHelper _imageHelper;
    private ILayerProperties _layer;
    private INlcsInsert _nlcsInsert;
    private bool _disposedValue;
    /// <summary>
    /// Set only by UpdatePreview, so a failed load or an empty path keeps the previous image.
    /// </summary>
    private ImageSource _preview;

    /// <summary>
    ///     Initialises a new instance of the <see cref="SelectableNlcsItem" /> class.
    /// </summary>
    public SelectableNlcsItem(
        INlcsService nlcsService,
        ICustomLibraryService customLibraryService,
        INlcsSettingsViewModel nlcsSettingsViewModel,
        int nlcsId,
        ILayerProperties layer,
        string mainGroupKey,
        NlcsObjectBrowserType type,
        bool isCustomLayer,
        bool isCustomInsert,
        IImageHelper imageHelper,
        INlcsInsert nlcsInsert = null)
    {
        _nlcsService = nlcsService;
        _customLibraryService = customLibraryService;
        _nlcsSettingsViewModel = nlcsSettingsViewModel;
        NlcsId = nlcsId;
        _layer = layer;
        _mainGroupKey = mainGroupKey;
        _type = type;
        _isCustomInsert = isCustomInsert;
        _imageHelper = imageHelper;
        _isCustomLayer = isCustomLayer;
        Insert = nlcsInsert;
        MayDispose = true;
        // The settings view model holds a reference to this item through this handler until
        // Dispose runs with MayDispose true.
        _nlcsSettingsViewModel.PropertyChanged += SettingsViewModel_PropertyChanged;
        // Loads synchronously during construction; a Layer-type item built with a null layer has a
        // null path and gets no image.
        RefreshPreview(PreviewImageFile);
    }

    /// <summary>
    ///     Gets or Sets the nlcs id.
    /// </summary>
    public int NlcsId { get; set; }

    /// <summary>
    ///     Gets or Sets the layer.
    /// </summary>
    public ILayerProperties Layer
    {
        get => _layer;

        set
        {
            _layer = value;
            RefreshPreview(PreviewImageFile);

            // RefreshPreview already raises Preview when an image loads, so Preview can be
            // notified twice here.
            NotifyPropertiesChanged(nameof(Layer), nameof(PreviewImageFile), nameof(Preview));
        }
    }

    /// <summary>
    ///     Gets or Sets the insert.
    /// </summary>
    public INlcsInsert Insert
    {
        get => _nlcsInsert;
        set
        {
            _nlcsInsert = value;
            // The preview image itself is not reloaded here; Preview keeps the image from the last
            // RefreshPreview.
            NotifyPropertiesChanged(nameof(Insert), nameof(PreviewImageFile));
        }
    }

    /// <summary>
    /// Gets or Sets whether the class may call GC.SuppressFinalize.
    /// </summary>
    public bool MayDispose { get; set; }

    /// <summary>
    ///     Gets the image path of the image.
    /// </summary>
    public string PreviewImageFile
    {
        get
        {
            // A Layer-type item with no layer yields null, while other types yield an empty
            // string; RefreshPreview treats both as no image.
            return _type switch
            {
                NlcsObjectBrowserType.Layer => Layer?.PreviewImageUrl,
                _ => Insert?.PreviewImageUrl ?? string.Empty,
            };
        }
    }

    /// <summary>
    ///     Gets the preview image.
    /// </summary>
    public ImageSource Preview => _preview;

    /// <summary>
    ///     Gets the 'friendly' display name to use in the UI.
    /// </summary>
    public string DisplayName
    {
        get
        {
            return _type switch
            {
                NlcsObjectBrowserType.Layer => Layer?.LayerName,
                _ => Insert?.FullName ?? string.Empty,
            };
        }
    }

    public bool IsCustomLayer => _isCustomLayer;

    /// <summary>
    ///     Gets the main group of the item.
    /// </summary>
    public string MainGroup => Layer?.MainGroup ?? _mainGroupKey;

    /// <summary>
    /// Updates the layer.
    /// </summary>
    public void UpdateLayer(ILayerProperties layerProperties, int nlcsId)
    {
        // Writes the field instead of using the Layer setter; Preview is raised by UpdatePreview
        // only if an image loads.
        _layer = layerProperties;
        NlcsId = nlcsId;
        RefreshPreview(PreviewImageFile);
        NotifyPropertiesChanged(nameof(Layer), nameof(PreviewImageFile));
    }

    /// <summary>
    ///     Converts the item to the NLCS item that the settings and the history keep.
    /// </summary>
    public Core.Settings.Models.NlcsItem ConvertToNlcsItem()
    {
        return new Core.Settings.Models.NlcsItem(NlcsId, Layer, MainGroup, Insert);
    }

    /// <summary>
    ///     Checks if item has been removed from custom library.
    /// </summary>
    /// <returns>True if missing.</returns>
    public bool HasBeenRemoved()
    {
        // Custom layers are checked first, by the layer's own NlcsId, so Layer must be non-null;
        // custom inserts use the item's NlcsId. Any other combination, such as a custom insert of
        // Layer type, reports false.
        if (_isCustomLayer)
        {
            return _customLibraryService.GetById(Layer.NlcsId) == null;
        }

        if (_isCustomInsert)
        {
            if (_type == NlcsObjectBrowserType.Symbol)
            {
                return _customLibraryService.GetSymbolById(NlcsId) == null;
            }
            else if (_type == NlcsObjectBrowserType.Hatching)
            {
                return _customLibraryService.GetHatchingById(NlcsId) == null;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the folder path of the three symbol types.
    /// </summary>
    /// <returns>The folder path.</returns>
    public string GetFolderPath()
    {
        // A non-custom symbol with Bib "X" resolves to the NLCS symbols folder combined with "X";
        // custom symbols and hatchings use subfolders of the custom library folder, and Layer
        // items get an empty string.
        return _type switch
        {
            NlcsObjectBrowserType.Symbol => _isCustomInsert
                ? Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.SymbolsSubFolder)
                : Path.Combine(ApplicationFolders.NlcsSymbolsFolder, Insert?.Bib),
            NlcsObjectBrowserType.Hatching => _isCustomInsert
                ? Path.Combine(_customLibraryService.LibraryFolder, CustomLibrary.HatchingsSubFolder)
                : ApplicationFolders.SupportFolder,
            _ => string.Empty,
        };
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes repeated calls no-ops once an unsubscribe has happened.
        if (!_disposedValue && MayDispose)
        {
            if (disposing)
            {
                _nlcsSettingsViewModel.PropertyChanged -= SettingsViewModel_PropertyChanged;
            }

            _disposedValue = true;
        }
    }

    private async Task LoadLayerInfo()
    {
        // Without a service the layer and preview stay as they are.
        if (_nlcsService != null)
        {
            // Builds the type code from the browser type and aspect, e.g. Hatching with
            // NlcsAspect.Hidden gives "AN". Groups give "G", and aspects other than Profile and Hidden
            // add no suffix.
            var type = _type == NlcsObjectBrowserType.Symbol ? "S" : _type == NlcsObjectBrowserType.Hatching ? "A" : "G";

            // Only Profile ("D") and Hidden ("N") add a suffix; for example Symbol with Profile
            // gives "SD".
            if (_nlcsSettingsViewModel.AspectLastSelected == NlcsAspect.Profile)
            {
                type += "D";
            }
            else if (_nlcsSettingsViewModel.AspectLastSelected == NlcsAspect.Hidden)
            {
                type += "N";
            }

            // Status and discipline are passed as their enum member names.
            var projectStatus = _nlcsSettingsViewModel.StatusLastSelected.ToString();
            var discipline = _nlcsSettingsViewModel.DisciplineLastSelected.ToString();

            if (IsCustomLayer)
            {
                // If the custom entry no longer exists, the current layer is kept, but the preview
                // is still refreshed and notifications raised.
                var custom = _customLibraryService.GetById(Layer.NlcsId);

                if (custom != null)
                {
                    var layer = await _nlcsService.CreateCustomLayer(custom, Layer?.MainGroup ?? _mainGroupKey, projectStatus, discipline, type);
                    _layer = layer;
                }
            }
            else
            {
                // With no layer yet, the item's own NlcsId and the fallback main group identify
                // the layer to fetch.
                var layer = await _nlcsService.GetLayer(Layer?.MainGroup ?? _mainGroupKey, Layer?.NlcsId ?? NlcsId, projectStatus, discipline, type);
                _layer = layer;
            }

            RefreshPreview(PreviewImageFile);
            // Preview is left out because UpdatePreview raises it when an image loads.
            NotifyPropertiesChanged(nameof(Layer), nameof(PreviewImageFile));
        }
    }

    private void RefreshPreview(string imagePath)
    {
        // A null or empty path leaves the current preview unchanged.
        if (!string.IsNullOrEmpty(imagePath))
        {
            try
            {
                // Any path not found on disk is treated as a web address.
                if (File.Exists(imagePath))
                {
                    // Task.Run moves the load off the calling thread while GetResult blocks the
                    // caller until it finishes; an exception from the load is rethrown by
                    // GetResult and caught below.
                    var image = Task.Run(() => _imageHelper.LoadImageFromFile(imagePath)).ConfigureAwait(false).GetAwaiter().GetResult();
                    UpdatePreview(image);
                }
                else
                {
                    var image = Task.Run(() => _imageHelper.LoadImageFromWeb(imagePath)).ConfigureAwait(false).GetAwaiter().GetResult();
                    UpdatePreview(image);
                }
            }
            catch (System.Exception ex)
            {
                // The doubled braces produce a literal {0} in the message for the logger to fill;
                // the preview keeps its previous image.
                Logger.LogException(ex, $"Image with path {imagePath} can not be loaded. It may have been removed from disk: {{0}}");
            }
        }
    }

    private void UpdatePreview(BitmapImage image)
    {
        _preview = image;
        NotifyPropertyChanged(nameof(Preview));
    }

    private void SettingsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Changes to any other settings property are ignored.
        if (e.PropertyName == nameof(_nlcsSettingsViewModel.StatusLastSelected) ||
            e.PropertyName == nameof(_nlcsSettingsViewModel.DisciplineLastSelected) ||
            e.PropertyName == nameof(_nlcsSettingsViewModel.AspectLastSelected))
        {
            // The handler blocks until the reload completes; running it on the thread pool means
            // its awaits do not need the blocked calling thread to resume, and the resulting
            // property notifications are raised from the pool thread.
            Task.Run(async () =>
            {
                await LoadLayerInfo();
            })
            .GetAwaiter()
            .GetResult();
        }
    }
}
