/*
 * Contract for a chosen NLCS item that can be disposed. It holds optional layer and insert data,
 * an id, display text, preview and main group. It also offers conversion to a settings NlcsItem
 * and a folder path lookup.
 */
using System.Windows.Media;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Nlcs.Data.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface ISelectableNlcsItem : IViewModelBase, IDisposable
  {
    ILayerProperties? Layer { get; set; }
    INlcsInsert? Insert { get; set; }
    int NlcsId { get; set; }
    string PreviewImageFile { get; }
    string DisplayName { get; }
    /// <summary>
    /// Settable flag shown beside Dispose; the contract leaves its use to implementers.
    /// </summary>
    bool MayDispose { get; set; }
    bool IsCustomLayer { get; }
    ImageSource? Preview { get; }
    string MainGroup { get; }

    /// <summary>
    /// Replaces the layer properties and the NLCS id in one call.
    /// </summary>
    void UpdateLayer(ILayerProperties layerProperties, int nlcsId);

    Core.Settings.Models.NlcsItem ConvertToNlcsItem();

    /// <summary>
    /// A method rather than a property, so the check is done on each call.
    /// </summary>
    bool HasBeenRemoved();

    string GetFolderPath();
  }
}
