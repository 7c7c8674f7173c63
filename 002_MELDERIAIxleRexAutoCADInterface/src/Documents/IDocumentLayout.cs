/*
 * A layout exposes its own handle and its block table record's handle.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    public interface IDocumentLayout
    {
        long Handle { get; }
        long BlockTableRecordHandle { get; }
        string Name { get; }
    }
}
