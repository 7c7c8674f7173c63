/*
 * Tells which kind of drawing style an item is: text, dimension or multileader.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations
{
    public enum NlcsStyleType
    {
        Text,
        Dimension,
        MLeader
    }
}
