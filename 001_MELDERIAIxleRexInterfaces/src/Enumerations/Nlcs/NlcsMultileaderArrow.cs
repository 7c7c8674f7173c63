/*
 * Arrowhead kinds for an NLCS multileader, both also present among the dimension arrows.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs
{
    public enum NlcsMultileaderArrow
    {
        Pijl,
        Bol
    }
}
