/*
 * Access mode for opening database objects; lookups on ITransaction default to ForRead.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Enumerations
{
    public enum DBObjectOpenMode
    {
        ForRead,
        ForWrite,
        ForNotify
    }
}
