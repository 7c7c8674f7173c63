/*
 * Settings view model for NLCS dimension styles. It repeats the NlcsSettings member already
 * declared by IStyleSettingsViewModel.
 */
using MELDERIA.IxleRex.Core.Settings;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsDimensionSettingsViewModel : IStyleSettingsViewModel
  {
    NlcsSettings NlcsSettings { get; }
  }
}
