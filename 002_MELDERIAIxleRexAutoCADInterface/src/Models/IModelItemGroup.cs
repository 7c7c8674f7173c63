/*
 * Aggregate of model items that share a Key, with a count and nullable totals. UpdateGroup
 * receives nullable length and area values, matching IModelItem's Length and Area.
 */
using MELDERIA.IxleRex.AutoCADInterface.Enumerations;
using System;

namespace MELDERIA.IxleRex.AutoCADInterface.Models
{
    public interface IModelItemGroup
    {
        string Key { get; }
        string LayerName { get; }
        string InsertName { get; }
        ModelItemType Type { get; }
        int Count { get; }
        double? TotalLength { get; }
        double? TotalArea { get; }
        int Dimension { get; }
        IHatchPattern HatchPattern { get; }
        int ColorIndex { get; }
        string LineType { get; }

        void UpdateGroup(double? length, double? area);
    }
}
