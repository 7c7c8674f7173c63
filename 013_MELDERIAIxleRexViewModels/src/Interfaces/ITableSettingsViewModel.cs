/*
 * Contract for table style settings: title, header and data colors, each with an edit command,
 * plus the text heights on offer.
 */
using System.Windows.Input;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface ITableSettingsViewModel
  {
    TableSettings TableSettings { get; }
    ICommand CommandEditTitleColor { get; set; }
    ICommand CommandEditHeaderColor { get; set; }
    ICommand CommandEditDataColor { get; set; }
    IEnumerable<TextHeight> TextHeights { get; }
    IEntityColor? TitleColor { get; set; }
    IEntityColor? HeaderColor { get; set; }
    IEntityColor? DataColor { get; set; }
  }
}
