/*
 * Dictionary access by entry name: existence check, nullable handle lookup, and update returning a
 * handle.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Documents
{
    public interface IDBDictionary
    {
        bool ContainsEntry(string entryName);
        long? GetEntryHandle(string entryName);
        long UpdateEntry(string entryName, object entry);
    }
}
