/*
 * Draws an IDrawingModel either synchronously or asynchronously as an external reference into a
 * named file with an optional clipping boundary. One async overload also reports through an
 * IProgressHelper.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IDrawHandler
    {
        void CreateDrawing(IDrawingModel model);

        Task CreateDrawingAsExternalReference(IDrawingModel model, string fileName, long? clippingBoundary);

        Task CreateDrawingAsExternalReference(IDrawingModel model, string fileName, long? clippingBoundary, IProgressHelper progressHelper);

        IPolyline CreatePolyline(IEnumerable<ICoordinate> coordinates, ILayerProperties layer);

        /// <summary>
        /// Works inside a caller-supplied transaction and returns a sequence of long values for one
        /// drawable entity.
        /// </summary>
        IEnumerable<long> DrawEntity(ITransaction transaction, IDrawableEntity drawableEntity);
    }
}
