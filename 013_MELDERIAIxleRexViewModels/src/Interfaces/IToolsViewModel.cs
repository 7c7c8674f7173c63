/*
 * Contract for a drawing tool. It holds a distance, divided and perpendicular flags, a numeric
 * textbox view model for the distance and NLCS settings.
 */
using System.Windows.Input;
using MELDERIA.Desktop.Common.UI.ViewModels;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IToolsViewModel
  {
    ICommand CommandInsert { get; set; }
    double DrawDistance { get; set; }
    bool DrawDivided { get; set; }
    bool DrawPerpendicular { get; set; }
    NumericTextBoxViewModel<double> DrawDistanceViewModel { get; }
    INlcsSettingsViewModel NlcsSettingsViewModel { get; }
  }
}
