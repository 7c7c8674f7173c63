namespace MELDERIA.IxleRex.Interfaces.Models
{
    /// <summary>
    /// Color object that works with AutoCAD DXF indexes, as well as displaying full-RGB colors.
    /// </summary>
    public interface IEntityColor
    {
        /// <summary>
        /// Read IndexAci when IsRGB is false and R, G, B when it is true.
        /// </summary>
        short IndexAci { get; }

        int R { get; }

        int G { get; }

        int B { get; }

        bool IsRGB { get; }
    }
}
