/*
 * Contract for the PDOK settings page. It wraps PdokSettings, the nested mappings view model, and
 * three text height overrides picked from TextHeightOptions.
 */
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Pdok;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IPdokSettingsViewModel
  {
    PdokSettings PdokSettings { get; }
    IPdokMappingsViewModel PdokMappingsViewModel { get; }
    /// <summary>
    /// Each override category uses a TextHeight value from the shared options list.
    /// </summary>
    TextHeight TextHeightOverrideBuildingnumber { get; set; }
    TextHeight TextHeightOverrideStreetnames { get; set; }
    TextHeight TextHeightOverrideAnnotations { get; set; }
    IEnumerable<TextHeight> TextHeightOptions { get; set; }
  }
}
