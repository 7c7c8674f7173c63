/*
 * Contract for the KLIC settings page. It wraps a KlicSettings object and the nested
 * IKlicMappingsViewModel. It exposes three drawing categories (annotation, dimension and EV zone),
 * each with a nullable color, an edit-color command, a reset command and a nullable line weight.
 * All line weights come from one shared LineWeightOptions list.
 */
using System.Windows.Input;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
  public interface IKlicSettingsViewModel
  {
    KlicSettings KlicSettings { get; }
    IKlicMappingsViewModel MappingsViewModel { get; }
    IEntityColor? AnnotationColor { get; set; }
    ICommand CommandEditAnnotationColor { get; set; }
    ICommand CommandEditDimensionColor { get; set; }
    ICommand CommandEditEvZoneColor { get; set; }
    IEntityColor? DimensionColor { get; set; }
    IEntityColor? EvZoneColor { get; set; }
    IEnumerable<LineWeight> LineWeightOptions { get; set; }

    ICommand CommandResetAnnotation { get; set; }
    ICommand CommandResetDimension { get; set; }
    ICommand CommandResetEvZone { get; set; }

    /// <summary>
    /// These weights are nullable, unlike the non-nullable LineWeight on a single
    /// IKlicMappingViewModel row.
    /// </summary>
    LineWeight? AnnotationLineWeight { get; set; }
    LineWeight? EvZoneLineWeight { get; set; }
    LineWeight? DimensionLineWeight { get; set; }
  }
}
