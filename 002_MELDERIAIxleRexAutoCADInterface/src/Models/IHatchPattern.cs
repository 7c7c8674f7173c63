/*
 * Read-only hatch pattern description: name, type, angle, scale and spacing.
 */
using System;

namespace MELDERIA.IxleRex.AutoCADInterface.Models
{
    public interface IHatchPattern
    {
        double Angle { get; }
        string Name { get; }
        double Scale { get; }
        double Space { get; }
        string Type { get; }
    }
}
