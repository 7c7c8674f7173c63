/*
 * Contract for the PDOK download screen. The user draws an area on MapViewModel, which ends in
 * SelectedArea, and picks themes from the BGT, BRK and GWSW sets or an aerial photo. CanStart
 * reports whether CommandSendRequest can run, and CannotStartMessage gives the reason. NAP
 * heights, zoom factor and dataset are exposed alongside.
 */
using System.Windows.Input;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Common;
using MELDERIA.IxleRex.ViewModels.Enumerations;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IPdokViewModel
  {
    /// <summary>
    /// Parameterless event for the start of a download.
    /// </summary>
    event Action DownloadStarted;
    IMapViewModel MapViewModel { get; }
    Pdok.INapHeightsViewModel NapHeightsViewModel { get; }
    ICommand CommandSendRequest { get; set; }
    /// <summary>
    /// Nullable until an area has been chosen.
    /// </summary>
    IPolyline? SelectedArea { get; set; }
    ICommand CommandSelectFeatureTypes { get; set; }
    /// <summary>
    /// Each theme set is a separate list of SelectableItem wrappers.
    /// </summary>
    IEnumerable<SelectableItem<IPdokTheme>> BgtThemes { get; set; }
    IEnumerable<SelectableItem<IPdokTheme>> BrkThemes { get; set; }
    IEnumerable<SelectableItem<IPdokTheme>> GwswThemes { get; set; }
    bool HasTopicBeenSelected { get; }
    bool IsBrkSelected { get; }
    bool IsBgtSelected { get; }
    bool IsGwswSelected { get; }
    bool IsAerialPhotoSelected { get; }
    bool UseInfraRed { get; set; }
    bool IsResolutionAvailable { get; }
    bool UseTesselation { get; set; }
    /// <summary>
    /// Read-only text, so the size is formatted by the implementer.
    /// </summary>
    string SelectedAreaSize { get; }
    string CannotStartMessage { get; }
    bool CanStart { get; }

    IExpanderGroup ContentGroups { get; }
    ZoomFactor ZoomFactor { get; set; }
    PdokDataset? SelectedDataset { get; set; }
  }
}
