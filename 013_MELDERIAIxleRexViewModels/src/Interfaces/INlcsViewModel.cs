/*
 * Contract for the main NLCS panel. It has three INlcsSelector pickers (layer, symbol, hatching)
 * and one pick-enabled flag for each of five kinds. It also carries commands to update aspect,
 * discipline, status, scale and text height, and to insert, pick or edit options for text,
 * dimensions and multileaders.
 */
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsViewModel : IViewModelBase
  {
    /// <summary>
    /// The five IsPickEnabled flags are separate, so each pick mode can be on or off independently.
    /// </summary>
    bool IsPickEnabled_Layer { get; set; }
    bool IsPickEnabled_Dimension { get; set; }
    bool IsPickEnabled_Hatch { get; set; }
    bool IsPickEnabled_Symbol { get; set; }
    bool IsPickEnabled_Text { get; set; }
    ICommand CommandUpdateAspect { get; set; }
    ICommand CommandUpdateDiscipline { get; set; }
    ICommand CommandUpdateStatus { get; set; }
    ICommand CommandUpdateScale { get; set; }
    ICommand CommandUpdateTextHeight { get; set; }
    INlcsSelector LayerSelector { get; }
    INlcsSelector SymbolSelector { get; }
    INlcsSelector HatchingSelector { get; }
    INlcsSettingsViewModel NlcsSettingsViewModel { get; }
    ICommand CommandInsertText { get; }
    ICommand CommandInsertDimension { get; }
    ICommand CommandInsertMultileader { get; }
    ICommand CommandPickText { get; }
    ICommand CommandPickDimension { get; }
    ICommand CommandPickMultileader { get; }
    ICommand CommandEditTextOptions { get; }
    ICommand CommandEditDimensionOptions { get; }
    ICommand CommandEditMultileaderOptions { get; }
    /// <summary>
    /// Busy flags for layer and style updates; both can be set from outside.
    /// </summary>
    bool IsUpdatingLayers { get; set; }
    bool IsUpdatingStyles { get; set; }
  }
}
