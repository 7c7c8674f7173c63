/*
 * Exposes a view's user coordinate system rotation. The view origin is stored and the rotation is
 * worked out from the X axis of the given UCS matrix. With a null view nothing is set, so
 * UcsRotation stays 0.
 */
using Autodesk.AutoCAD.Runtime;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using MELDERIA.IxleRex.AutoCADWrappers.Extensions;
using MELDERIA.IxleRex.Interfaces.Models;
using ViewTableRecord = Autodesk.AutoCAD.DatabaseServices.ViewTableRecord;

namespace MELDERIA.IxleRex.AutoCADWrappers.Entities
{
    public class ViewWrapper : IUcs
    {
        private readonly ICoordinate _origin;

        public ViewWrapper(ViewTableRecord view, Autodesk.AutoCAD.Geometry.Matrix3d ucs)
        {
            if (view != null)
            {
                //view is in document units, ucs should be zero if newly defined
                _origin = view.Ucs.Origin.ConvertToICoordinate();
                var cs3d = ucs.CoordinateSystem3d;
                var cosTheta = cs3d.Xaxis.X;
                var sign = cs3d.Xaxis.Y >= 0 ? 1 : -1;
                // The cosine gives the angle in [0, π], and the sign of the X axis's Y part picks
                // the half-plane. For example, an X axis of (0, 1) gives π/2, and (0, −1) gives
                // −π/2, so results fall in (−π, π].
                UcsRotation = sign * System.Math.Acos(cosTheta) ;
            }
        }
        public double UcsRotation { get; }
    }
}
