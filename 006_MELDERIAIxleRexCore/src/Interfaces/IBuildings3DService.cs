/*
 * Contract for creating 3D buildings and for sending a building request for a boundary given as
 * coordinates and a handle.
 */
using MELDERIA.IxleRex.Data.DataModels.Bag3D;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IBuildings3DService
    {
        void CreateBuildings(IEnumerable<Building3D> buildings, IProgressHelper progressHelper);

        Task<bool> Send3DBuildingsRequest(IEnumerable<ICoordinate> boundaryCoordinates, string boundaryHandle, long boundaryHandleValue);
    }
}
