using MELDERIA.IxleRex.AutoCADInterface.Models;

namespace MELDERIA.IxleRex.Core.Models;

/// <inheritdoc cref="IHatchPattern"/>
public class HatchPattern : IHatchPattern
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HatchPattern"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="type">The type.</param>
    /// <param name="angle">The angle.</param>
    /// <param name="scale">The scale.</param>
    /// <param name="space">The spave.</param>
    public HatchPattern(string name, string type, double angle, double scale, double space)
    {
        // All values are stored without checks and cannot be changed afterwards.
        Name = name;
        Type = type;
        Angle = angle;
        Scale = scale;
        Space = space;
    }

    /// <inheritdoc/>
    public string Name { get; }

    /// <inheritdoc/>
    public string Type { get; }

    /// <inheritdoc/>
    public double Angle { get; }

    /// <inheritdoc/>
    public double Scale { get; }

    /// <inheritdoc/>
    public double Space { get; }
}
