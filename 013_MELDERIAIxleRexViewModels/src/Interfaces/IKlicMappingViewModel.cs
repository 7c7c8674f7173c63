/*
 * Contract for one KLIC layer mapping row. Code, description and line type are read-only. Color
 * and line weight can be edited, with the weights picked from LineWeightOptions. IsModified flags
 * edits, and ConvertToMapping turns the row back into an IKlicLayerMapping.
 */
using System.Windows.Input;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Interfaces.DataContracts;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IKlicMappingViewModel
  {
    string Code { get; }
    IEntityColor? Color { get; set; }
    string Description { get; }
    string LineType { get; }
    LineWeight LineWeight { get; set; }
    IEnumerable<LineWeight> LineWeightOptions { get; set; }
    ICommand CommandEditColor { get; set; }
    bool IsModified { get; set; }

    /// <summary>
    /// Builds an IKlicLayerMapping from the row's current values.
    /// </summary>
    IKlicLayerMapping ConvertToMapping();
  }
}
