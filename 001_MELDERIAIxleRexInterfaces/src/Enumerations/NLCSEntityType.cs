/*
 * Classifies drawing entities for NLCS checks; Undefined is -1 and the numbering skips 1.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations
{
    public enum NLCSEntityType
    {
        Undefined = -1,
        Block = 0,
        Text = 2,
        Dimension = 3,
        MLeader = 4,
        Geometry = 5,
        Hatching = 6,
        Tesselation = 7,
    }
}
