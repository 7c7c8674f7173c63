/*
 * Asynchronous NAP calls: GetPoint returns one drawable entity for an x and y coordinate.
 * PostRequest sends boundary coordinates and handle with unsigned deltaX and deltaY and returns a
 * bool.
 */
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface INapService
    {
        Task<IDrawableEntity> GetPoint(double x, double y, TextHeight textHeight, bool useGroundLevel);

        Task<bool> PostRequest(IEnumerable<ICoordinate> boundaryCoordinates, string boundaryHandle, uint deltaX, uint deltaY, TextHeight textHeight, bool useGroundLevel);
    }
}
