/*
 * Contract for a text/dimension style settings page. The Include flags decide which option groups
 * appear. The page holds font name, italic and font lists, arrow options and decimal choices,
 * backed by NlcsSettings.
 */
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IStyleSettingsViewModel : IViewModelBase
  {
    NlcsSettings NlcsSettings { get; }
    string Title { get; }
    bool IncludeFontOptions { get; }
    bool IncludeDimensionArrowOptions { get; }
    bool IncludeLeaderLineOption { get; }
    bool IncludeDecimalOptions { get; }
    bool IncludeMultileaderArrowOptions { get; }

    string FontName { get; set; }
    bool ItalicOption { get; set; }
    IEnumerable<string> FontNames { get; set; }
    IEnumerable<NlcsDimensionArrow> DimensionArrowOptions { get; set; }
    IEnumerable<NlcsMultileaderArrow> MultileaderArrowOptions { get; set; }
    /// <summary>
    /// An int array rather than an IEnumerable, and read-only.
    /// </summary>
    int[] DecimalOptions { get; }
  }
}
