/*
 * Ten discipline codes, numbered in declaration order from WE (0) to BH (9).
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum NlcsDiscipline
    {
        WE,
        WA,
        SB,
        GV,
        MI,
        PV,
        OI,
        CO,
        ME,
        BH
    }
}
