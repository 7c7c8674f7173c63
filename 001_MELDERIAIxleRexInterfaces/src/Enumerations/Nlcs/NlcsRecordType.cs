/*
 * Tells what an NLCS record is: object, symbol, hatching or folder, numbered 0 to 3.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs
{
    public enum NlcsRecordType
    {
        Object = 0,
        Symbol = 1,
        Hatching = 2,
        Folder = 3
    }
}
