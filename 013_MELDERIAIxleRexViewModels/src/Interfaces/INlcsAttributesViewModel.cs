/*
 * Contract for editing NLCS attributes: line type, line weight and five colors. The colors are the
 * main one plus hatch, hidden, intersection and tesselation. Each color is nullable and has its
 * own update command.
 */
using System.Windows.Input;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface INlcsAttributesViewModel
  {
    IEntityColor? Color { get; set; }
    IEntityColor? Color_Hatch { get; set; }
    IEntityColor? Color_Hidden { get; set; }
    IEntityColor? Color_Intersection { get; set; }
    IEntityColor? Color_Tesselation { get; set; }
    ICommand CommandUpdateColor { get; set; }
    ICommand CommandUpdateColor_Hatch { get; set; }
    ICommand CommandUpdateColor_Hidden { get; set; }
    ICommand CommandUpdateColor_Intersection { get; set; }
    ICommand CommandUpdateColor_Tesselation { get; set; }
    string LineType { get; set; }
    LineWeight LineWeight { get; set; }
    /// <summary>
    /// Read-only here, unlike the settable LineWeightOptions on the KLIC interfaces.
    /// </summary>
    IEnumerable<LineWeight> LineWeightOptions { get; }

  }
}
