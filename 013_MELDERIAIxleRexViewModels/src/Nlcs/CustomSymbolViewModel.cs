/*
 * Specialises the custom insert editor for symbols, with the symbol preview always on and the
 * hatching preview always off. The open-file command lets the user pick a .dwg and assigns it to
 * LoadedFile. LoadFile builds a thumbnail of the whole drawing plus a 120-by-120 preview for each
 * block reference read from the file, then checks the selection again. Whether the file counts as
 * valid depends on the display mode: full-drawing mode needs only a file, and block mode also
 * needs a selected block. RefreshNameAsync asks the NLCS service for the full symbol name only
 * when every sub-object is valid.
 */
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;
using MELDERIA.IxleRex.Nlcs.Data.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using IDatabase = MELDERIA.IxleRex.AutoCADInterface.Documents.IDatabase;

namespace MELDERIA.IxleRex.ViewModels.Nlcs;

public class CustomSymbolViewModel : CustomInsertViewModel, ICustomInsertViewModel
{
    private IEnumerable<IBlockPreview> _blocks;
    private IBlockPreview _selectedBlock;

    public CustomSymbolViewModel(ICustomLibraryService customLibraryService, INlcsService nlcsService, IDocumentManager documentManager,
        IDialogManager dialogManager, IImageUtils imageUtils,
        ILanguageResourceManager languageResourceManager, IViewModelFactory viewModelFactory, ICustomInsert customSymbol,
        bool isNew, bool isReadOnly)
        : base(customLibraryService, nlcsService, documentManager, dialogManager, imageUtils, languageResourceManager, viewModelFactory,
        customSymbol, NlcsRecordType.Symbol, isNew, isReadOnly)
    {
        #region Commands

        CommandOpenFile = new RelayCommand(_ =>
        {
            OpenSymbolFile();
        });

        #endregion
    }

    #region SelectedBlock

    /// <summary>
    /// The setter raises no notification for SelectedBlock itself; it calls Validate, which
    /// recomputes IsValid_SelectedFile from the new block.
    /// </summary>
    public override IBlockPreview SelectedBlock
    {
        get { return _selectedBlock; }
        set
        {
            _selectedBlock = value;
            Validate();
        }
    }

    public override IEnumerable<IBlockPreview> Blocks
    {
        get { return _blocks; }

        protected set
        {
            _blocks = value;
            NotifyPropertiesChanged(nameof(Blocks));
        }
    }

    #endregion

    public override bool ShowSymbolPreview => true;
    public override bool ShowHatchingPreview => false;

    public override string FullNameHeader => _languageResourceManager.GetTranslatedTextValue("Nlcs", "CustomObject", "Symbol", "FullName");

    /// <summary>
    /// SelectedBlock is not reset when a new file loads, so in block mode the validity check still
    /// sees the block that was chosen before.
    /// </summary>
    protected override void LoadFile()
    {
        GeneratePreview();
        LoadBlocks();

        IsValid_SelectedFile = Validate_SelectedSymbol();
    }

    protected override void Validate()
    {
        base.Validate();
        IsValid_SelectedFile = Validate_SelectedSymbol();
    }

    /// <summary>
    /// Always true, so the base name-length check never rejects a symbol.
    /// </summary>
    protected override bool ValidateNameLength()
    {
        // Symbols do not have a name
        return true;
    }

    /// <summary>
    /// An empty LoadedFile is always invalid. With a file, full-drawing mode is valid and block
    /// mode requires a SelectedBlock that is not null. If neither mode flag is set, the result is
    /// false.
    /// </summary>
    private bool Validate_SelectedSymbol()
    {
        if (!string.IsNullOrEmpty(LoadedFile))
        {
            if (ShowFullDrawing) { return true; }
            if (ShowBlocksInDrawing) { return SelectedBlock != null; }
        }

        return false;
    }

    private void GeneratePreview()
    {
        Preview = _imageUtils.GetDocumentThumbnail(LoadedFile);
    }

    /// <summary>
    /// A path that does not exist leaves Blocks unchanged. ToList runs the previews while the
    /// database and transaction are still open, because a lazy Select would otherwise run only
    /// after they are disposed.
    /// </summary>
    private void LoadBlocks()
    {
        if (File.Exists(LoadedFile))
        {
            using (IDatabase database = _documentManager.ReadDwg(LoadedFile))
            {
                using (ITransaction tr = database.StartTransaction())
                {
                    IEnumerable<IBlockTableRecord> blocks = database.LoadBlockReferences(tr, false, false);

                    Blocks = blocks.Select(block => _viewModelFactory.CreateBlockPreview(
                        database, block.Handle, block.Name, 120, 120)).ToList();
                }
            }
        }
    }

    /// <summary>
    /// The browser opens in the library folder, filtered to .dwg files. A null or empty result
    /// leaves LoadedFile, and with it the loaded blocks, unchanged.
    /// </summary>
    private void OpenSymbolFile()
    {
        // Initial Folder
        string initDir = _customLibraryService.LibraryFolder;

        string fileName = _dialogManager.OpenFileBrowser(_languageResourceManager.
            GetTranslatedTextValue("Nlcs", "CustomObject", "Symbol", "ChooseFile"),
            initDir, @"Drawing files (*.dwg)|*.dwg");

        if (!string.IsNullOrEmpty(fileName))
        {
            LoadedFile = fileName;
        }
    }

    /// <summary>
    /// Returns the whole-drawing preview in full-drawing mode; otherwise it returns the selected
    /// block's thumbnail, which is null when no block is selected.
    /// </summary>
    protected override ImageSource GetThumbnail()
    {
        if (ShowFullDrawing) { return Preview; }
        else { return SelectedBlock?.Thumbnail; }
    }

    /// <summary>
    /// If any sub-object is invalid, FullName keeps its previous value. A null Status is sent as an
    /// empty string.
    /// </summary>
    protected override async Task RefreshNameAsync()
    {
        if (SubObjects.All(x => x.IsValid))
        {
            // Set FullName
            FullName = await _nlcsService.GetCustomSymbolName(Status?.ToString() ?? string.Empty, _customInsert.Bib, _customInsert.Name,
                _customInsert.SubObject01, _customInsert.SubObject02, _customInsert.SubObject03, _customInsert.SubObject04,
                _customInsert.SubObject05, _customInsert.SubObject06, this.IsScalable, this.IsIntersection, this.IsMillimeterTemplate);
        }
    }
}
