/*
 * Declares a contract to add or to remove one folder, given as a string.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Utils
{
    public interface ISupportFolderHelper
    {
        void AddFolder(string folder);

        void RemoveFolder(string folder);
    }
}
