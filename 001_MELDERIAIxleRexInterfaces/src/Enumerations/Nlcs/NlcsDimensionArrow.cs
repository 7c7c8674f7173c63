/*
 * Arrowhead kinds that an NLCS dimension style can use.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs
{
    public enum NlcsDimensionArrow
    {
        Pijl,
        Schrap,
        Bol,
        OpenBol,
    }
}
