using System.IO;
using System.Text;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Core.Models.CustomLibrary;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.Core.Services;

/// <summary>
/// Manages the user's own library of layers, symbols and hatchings. Records are kept in the library
/// store, while the .dwg, .pat and thumbnail files live in subfolders next to the library file.
/// </summary>
public class CustomLibraryService : ICustomLibraryService
{
    /// <summary>
    /// Width and height of generated hatch thumbnails, passed to the image utility.
    /// </summary>
    private const double HatchImageSize = 20d;

    private readonly IDocumentManager _documentManager;
    private readonly ICustomLibrary _customLibrary;
    private readonly IImageUtils _imageUtils;
    private readonly IMessageHandler _errorHandler;
    private readonly LibrarySettings _librarySettings;
    /// <summary>
    /// The library file's directory is the root for all symbol, hatching and image subfolders. The
    /// null-forgiving operator assumes LibrarySaveLocation is a file path with a parent directory.
    /// </summary>
    public string LibraryFolder => Path.GetDirectoryName(_librarySettings.LibrarySaveLocation)!;

    public CustomLibraryService(
        IDocumentManager documentManager,
        ICustomLibrary customLibrary,
        IImageUtils imageUtils,
        IMessageHandler errorHandler,
        LibrarySettings librarySettings)
    {
        _documentManager = documentManager;
        _customLibrary = customLibrary;
        _imageUtils = imageUtils;
        _errorHandler = errorHandler;
        _librarySettings = librarySettings;

        // When the settings ask for a library file to be validated, the answer comes from trying
        // to load that file into the library.
        librarySettings.RequestValidation += ValidateFile;
    }

    public ICustomLibraryObject CreateChildObject(INlcsObject parent, NlcsRecordType type) =>
        _customLibrary.CreateChildObject(parent, type);

    public ICustomLibraryObject CreateObject(string mainGroup) =>
        _customLibrary.CreateObject(mainGroup, NlcsRecordType.Object);

    public ICustomInsert CreateSymbol(INlcsObject parent) => 
        _customLibrary.CreateSymbol(parent);

    public ICustomInsert CreateHatching(INlcsObject parent) => 
        _customLibrary.CreateHatching(parent);

    public ICustomLibraryObject Duplicate(INlcsObject original, NlcsRecordType type) =>
        _customLibrary.Duplicate(original, type);

    public ICustomInsert Duplicate(ICustomInsert original) =>
        _customLibrary.Duplicate(original);

    public ICustomInsert Duplicate(INlcsInsert original, int parentId, NlcsRecordType type) =>
        _customLibrary.Duplicate(original, parentId, type);

    public void SaveLibraryObject(ICustomLibraryObject customLibraryObject) =>
        _customLibrary.Add(customLibraryObject);

    public void SaveSymbol(ICustomInsert symbol, string dwgFilePath, string symbolOriginalName = "")
    {
        SaveSymbolFile(symbol, dwgFilePath, symbolOriginalName);

        _customLibrary.AddSymbol(symbol);
    }

    public void SaveHatching(ICustomInsert hatching, string patFilePath)
    {
        // A thumbnail is created only when the hatching file is written to the permanent folder.
        // It is named after the hatching's FullName, and an existing image is kept rather than
        // regenerated.
        if (!string.IsNullOrEmpty(SaveHatchingFile(hatching, patFilePath, false)))
        {
            var thumbnailFile = Path.Combine(LibraryFolder, CustomLibrary.ImagesSubFolder, $"{hatching.FullName}.png");

            if (!File.Exists(thumbnailFile))
            {
                _imageUtils.SaveHatchImage(thumbnailFile, hatching.FullName, HatchImageSize,
                    HatchImageSize);
            }
        }

        // The hatching record is added even when no file or thumbnail was written.
        _customLibrary.AddHatching(hatching);
    }

    public void Edit(ICustomLibraryObject customLibraryObject) =>
        _customLibrary.Edit(customLibraryObject);

    public void EditSymbol(ICustomInsert customSymbol, string dwgFilePath, string symbolOriginalName = "")
    {
        SaveSymbolFile(customSymbol, dwgFilePath, symbolOriginalName);

        _customLibrary.EditSymbol(customSymbol);
    }

    public void EditHatching(ICustomInsert customHatching, string patFilePath)
    {
        if (!string.IsNullOrEmpty(SaveHatchingFile(customHatching, patFilePath, false)))
        {
            var thumbnailFile = Path.Combine(LibraryFolder, CustomLibrary.ImagesSubFolder, $"{customHatching.FullName}.png");

            if (!File.Exists(thumbnailFile))
            {
                _imageUtils.SaveHatchImage(thumbnailFile, customHatching.FullName, HatchImageSize,
                    HatchImageSize);
            }
        }

        _customLibrary.EditHatching(customHatching);
    }

    /// <summary>
    /// Copies a .pat file into the library's hatching folder, or its Temp subfolder, under the
    /// hatching's FullName. Returns that target path even when nothing was copied.
    /// </summary>
    public string SaveHatchingFile(ICustomInsert hatching, string patFilePath, bool isTemporary)
    {
        var folder = Path.Combine(LibraryFolder, CustomLibrary.HatchingsSubFolder);
        if (isTemporary)
            folder = Path.Combine(folder, "Temp");
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);

        var hatchingFile = Path.Combine(folder, $"{hatching.FullName}.pat");

        // An existing target file is never overwritten, so a rename or re-save keeps the first
        // content. A missing source file is skipped without error.
        if (!File.Exists(hatchingFile) && File.Exists(patFilePath))
        {
            // Pattern files name the pattern inside their text, so every occurrence of the source
            // file name is replaced with FullName. For example, "brick.pat" containing "*brick"
            // becomes "*<FullName>".
            var content = File.ReadAllText(patFilePath).Replace(Path.GetFileNameWithoutExtension(patFilePath),
                hatching.FullName);

            using var fs = File.Create(hatchingFile);
            // The file is written as UTF-8 with a byte order mark.
            var buffer = new UTF8Encoding(true).GetBytes(content);
            fs.Write(buffer, 0, buffer.Length);
            fs.Close();
        }

        return hatchingFile;
    }

    public ICustomLibraryObject? GetById(int id) => _customLibrary.Get(id);
    public ICustomInsert? GetSymbolById(int id) => _customLibrary.GetSymbol(id);
    public ICustomInsert? GetHatchingById(int id) => _customLibrary.GetHatching(id);

    public void Remove(int id) => _customLibrary.Remove(id);

    public void RemoveSymbol(int id) => _customLibrary.RemoveSymbol(id);

    public void RemoveHatching(int id) => _customLibrary.RemoveHatching(id);

    public IEnumerable<ICustomLibraryObject> LoadChildren(string mainGroup, int parentId, bool searchSymbols,
        bool searchHatchings)
    {
        // We will not find a result directly in a parent group if the target group is a symbol/hatching.
        // For example: the group will be shown in symbols if one of its descendants is a symbol.
        // We handle this case seperately so we can also return the group

        if (searchSymbols)
            return LoadSymbolLayers(mainGroup, parentId);
        // Symbol search wins when both flags are set.
        if (searchHatchings)
            return LoadHatchLayers(mainGroup, parentId);
        
        // Without a symbol or hatching filter, only the direct children of parentId in this main
        // group are returned.
        return _customLibrary.LibraryObjects.Where(x => x.MainGroup == mainGroup && x.ParentId == parentId);
    }

    public IEnumerable<ICustomInsert> LoadSymbols(int parentId) =>
        _customLibrary.Symbols.Where(x => x.ParentId == parentId);

    public IEnumerable<ICustomInsert> LoadHatchings(int parentId) =>
        _customLibrary.Hatchings.Where(x => x.ParentId == parentId);

    public void Paste(INlcsObject original, INlcsObject newParent, NlcsRecordType type, string mainGroup,
        bool removeOriginal)
    {
        // A move needs an object that belongs to the custom library. Anything else gets a message
        // and is left unchanged, while a copy accepts any object.
        if (removeOriginal)
        {
            if (original is ICustomLibraryObject lObj)
                _customLibrary.Move(lObj, newParent, mainGroup);
            else
                _errorHandler.ShowMessage(MessageOption.GenerateOkOption(), "CustomLibrary_Move_NotCustom");
        }
        else
            _customLibrary.Copy(original, newParent, type, mainGroup);
    }

    public void PasteSymbol(INlcsInsert original, INlcsObject newParent, bool removeOriginal)
    {
        if (removeOriginal)
        {
            if (original is ICustomInsert symbol)
                _customLibrary.MoveSymbol(symbol, newParent);
            else
                _errorHandler.ShowMessage(MessageOption.GenerateOkOption(), "CustomLibrary_Move_NotCustom");
        }
        else
            _customLibrary.CopySymbol(original, newParent);
    }

    public void PasteHatching(INlcsInsert original, INlcsObject newParent, bool removeOriginal)
    {
        if (removeOriginal)
        {
            if (original is ICustomInsert hatching)
                _customLibrary.MoveHatching(hatching, newParent);
            else
                _errorHandler.ShowMessage(MessageOption.GenerateOkOption(), "CustomLibrary_Move_NotCustom");
        }
        else
            _customLibrary.CopyHatching(original, newParent);
    }

    public ICustomLibraryObject? FindByName(string layerName) =>
        _customLibrary.LibraryObjects.FirstOrDefault(x => x.IsMatch(layerName));

    /// <summary>
    /// Reports whether the library can load the given file. Loading replaces the library's contents
    /// as a side effect.
    /// </summary>
    private void ValidateFile(string filePath, Action<bool> callback)
    {
        if (_customLibrary.LoadFromFile(filePath))
            callback(true);
        else
            callback(false);
    }

    /// <summary>
    /// Places the symbol's drawing in the symbols folder as &lt;FullName&gt;.dwg and points
    /// symbol.FilePath at it.
    /// </summary>
    private void SaveSymbolFile(ICustomInsert symbol, string dwgFilePath, string symbolOriginalName)
    {
        var folder = Path.Combine(LibraryFolder, CustomLibrary.SymbolsSubFolder);
        if (!Directory.Exists(folder))
            Directory.CreateDirectory(folder);

        var symbolFile = Path.Combine(folder, $"{symbol.FullName}.dwg");

        // When an original block name is given, only that block is extracted from the source
        // drawing into its own file.
        if (!string.IsNullOrEmpty(symbolOriginalName))
        {
            using var originalDb = _documentManager.ReadDwg(dwgFilePath);
            originalDb.SaveBlockToFile(symbolFile, symbolOriginalName);
        }
        else if (symbolFile != dwgFilePath)
        {
            using var originalDb = _documentManager.ReadDwg(dwgFilePath);
            originalDb.SaveAs(symbolFile);
        }

        // FilePath is set even when no file was written.
        symbol.FilePath = symbolFile;
    }

    /// <summary>
    /// Returns with all layers where EnableForSymbols is true and that are either a descendant of the current layer or an ancestor of a layer with this property.
    /// </summary>
    private IEnumerable<ICustomLibraryObject> LoadSymbolLayers(string mainGroup, int parentId) =>
        LoadFilteredLayers(mainGroup, parentId, x => x.EnableForSymbols);

    /// <summary>
    /// Returns with all layers where EnableForHatchings is true and that are either a descendant of the current layer or an ancestor of a layer with this property.
    /// </summary>
    private IEnumerable<ICustomLibraryObject> LoadHatchLayers(string mainGroup, int parentId) =>
        LoadFilteredLayers(mainGroup, parentId, x => x.EnableForHatchings);

    /// <summary>
    /// Returns with all layers for which the filter is true and which are either descendants of the current layer or ancestor of a layer with this property.
    /// E.g. when filtering on layers that can contains symbols, the return will be any layer which can contain symbols +
    /// all layers which don't directly contain symbols, but have children which do.
    /// </summary>
    private IEnumerable<ICustomLibraryObject> LoadFilteredLayers(string mainGroup, int parentId,
        Func<ICustomLibraryObject, bool> filter)
    {
        // All layers in the current group. We could filter on ParentId directly, but we need access to all items in the group in case an ancestor is needed later.
        var libraryObjects = _customLibrary.LibraryObjects.Where(x => x.MainGroup == mainGroup);

        var result = new List<ICustomLibraryObject>();
        // Only direct children of parentId are candidates. The wider group set is used only to
        // look for matching descendants.
        foreach (var libraryObject in libraryObjects.Where(x => x.ParentId == parentId))
        {
            if (filter(libraryObject)) // E.g. this library object can contain symbols.
            {
                result.Add(libraryObject);
                continue;
            }

            // An object without children cannot have a matching descendant, so the descendant
            // search is skipped.
            if (!libraryObject.HasChildren) // No use in finding an ancestor.
                continue;

            // This runs a full scan of the group for each non-matching parent, which costs about n
            // × m descendant checks.
            if (libraryObjects.Any(x => x.IsDescendantOf(libraryObject) && filter(x)))
                result.Add(libraryObject); // One of the children can contain symbols, so this library object should also be displayed
        }

        return result;
    }
}
