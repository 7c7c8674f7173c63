/*
 * Classifies model items and their groups as polyline, symbol or hatching.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Enumerations
{
    public enum ModelItemType
    {
        Polyline,
        Symbol,
        Hatching
    }
}
