/*
 * Contract for the list of KLIC mapping rows. It offers reset-all and single-row reset commands,
 * and SaveChanges stores the edits.
 */
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IKlicMappingsViewModel
  {
    List<IKlicMappingViewModel> Mappings { get; }
    ICommand CommandResetAll { get; set; }
    ICommand CommandReset { get; set; }

    void SaveChanges();
  }
}
