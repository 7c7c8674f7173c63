/*
 * A single drawing item summarised for grouping: type, layer, insert name, dimension, and nullable
 * length and area, with a settable hatch pattern, colour index and line type.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using System;

namespace MELDERIA.IxleRex.AutoCADInterface.Models
{
    public interface IModelItem
    {
        double? Area { get; }
        int Dimension { get; }
        string InsertName { get; }
        string LayerName { get; }
        double? Length { get; }
        ModelItemType Type { get; }
        IHatchPattern HatchPattern { get; set; }
        int ColorIndex { get; set; }
        string LineType { get; set; }
    }
}
