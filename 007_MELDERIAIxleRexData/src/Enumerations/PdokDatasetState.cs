/*
 * Lists seven dataset kinds, which by default are numbered 0 to 6 in declared order.
 */
namespace MELDERIA.IxleRex.Data.Enumerations
{
    public enum PdokDatasetState
    {
        Bgt,
        Brk,
        Aerial,
        Infrared,
        Gwsw,
        Ahn,
        BgtMap
    }
}
