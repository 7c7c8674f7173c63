/*
 * Contract for the KLIC import screen. The user opens a file, the loaded messages appear in
 * LoadedMessages, and the chosen parts (geometry, dimensions, annotations) are inserted through
 * CommandInsert. IsLoading and IsDataLoaded report load state. The save-related flags and
 * MaxFileSize are read-only.
 */
using System.Windows.Input;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IKlicViewModel
  {
    ICommand CommandOpenFile { get; set; }
    string? SelectedFilePath { get; set; }
    ICommand CommandInsert { get; set; }
    IDrawingModel? KlicDrawing { get; set; }
    string KlicNumber { get; set; }
    bool IsDataLoaded { get; set; }
    bool IsLoading { get; set; }
    IEnumerable<IKlicLayerMapping> Layers { get; set; }
    /// <summary>
    /// Uses MultiThreadObservableCollection, so the list type is meant for updates from more than
    /// one thread.
    /// </summary>
    MultiThreadObservableCollection<IKlicMessageViewModel> LoadedMessages { get; set; }
    bool HasLoadedMessages { get; }

    /// <summary>
    /// Unlike the other commands, this one is nullable.
    /// </summary>
    ICommand? CommandZoomToMessage { get; set; }
    string? SelectedFile { get; }
    bool IncludeGeometry { get; set; }
    bool IncludeDimensions { get; set; }
    bool IncludeAnnotations { get; set; }
    ICommand CommandRemove { get; set; }
    /// <summary>
    /// Read-only, so any gating of insertion is worked out by the implementer.
    /// </summary>
    bool CanInsert { get; }
    bool IsDocumentSaved { get; }
    bool ShowSaveMessage { get; }
    /// <summary>
    /// Read-only limit; the contract does not give its unit.
    /// </summary>
    int MaxFileSize { get; }
  }
}
