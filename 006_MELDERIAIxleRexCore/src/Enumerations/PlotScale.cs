/*
 * Plot scales whose integer values are the scale numbers that casts elsewhere multiply by. Members
 * are not declared in numeric order.
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum PlotScale
    {
        S1 = 1,
        S10 = 10,
        S100 = 100,
        S1000 = 1000,
        S10000 = 10000,
        S2 = 2,
        S20 = 20,
        S200 = 200,
        S2000 = 2000,
        S5 = 5,
        S50 = 50,
        S500 = 500,
        S5000 = 5000,
        S25 = 25,
        S250 = 250,
        S2500 = 2500
    }
}
