/*
 * Async contract for fetching aerial photos per job; the boundary handle is optional.
 */
using MELDERIA.IxleRex.Interfaces.Enumerations;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IAerialPhotoService
    {
        Task DownloadAerialPhotos(string jobId, long? clipBoundaryHandle, MapType mapType);
    }
}
