/*
 * Kinds of drawable entity, with Unknown set to -1 and the rest explicitly numbered 0 to 8.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations
{
    public enum DrawableEntityTypes
    {
        Unknown = -1,
        Polyline = 0,
        Arc = 1,
        Hatch = 2,
        Label = 3,
        Symbol = 4,
        Aggregate = 5,
        MultiLineText = 6,
        LineString = 7,
        Point = 8
    }
}
