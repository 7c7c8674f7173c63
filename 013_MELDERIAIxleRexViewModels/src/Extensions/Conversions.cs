/*
 * Converts latitude and longitude to the coordinate returned by ConvertToRd. It evaluates two
 * polynomials in the offsets from a fixed reference point, the same point as GMapInfo.BasePoint.
 */
using MELDERIA.IxleRex.Data.DataModels;
using MELDERIA.IxleRex.Interfaces.Models;
using System;

namespace MELDERIA.IxleRex.ViewModels.Extensions;

public static class Conversions
{
    public static ICoordinate ConvertToRd(double latitude, double longitude)
    {
        var phi = latitude;
        var lam = longitude;

        var dPhi = 0.36 * (phi - 52.1551744);
        var dLam = 0.36 * (lam - 5.38720621);

        // p becomes the x offset and q the y offset; the largest linear terms are dLam in p and
        // dPhi in q, so x mainly follows longitude and y mainly follows latitude.
        var p =
            190094.945   * dLam
            + -11832.228 * dPhi * dLam
            + -114.221   * Math.Pow(dPhi, 2) * dLam
            + -32.391    * Math.Pow(dLam, 3)
            + -0.705     * dPhi
            + -2.34      * Math.Pow(dPhi, 3) * dLam
            + -0.608     * dPhi * Math.Pow(dLam, 3)
            + -0.008     * Math.Pow(dLam, 2)
            + 0.148      * Math.Pow(dPhi, 2) * Math.Pow(dLam, 3);

        var q =
            309056.544   * dPhi
            + 3638.893   * Math.Pow(dLam, 2)
            + 73.077     * Math.Pow(dPhi, 2)
            + -157.984   * dPhi * Math.Pow(dLam, 2)
            + 59.788     * Math.Pow(dPhi, 3)
            + 0.433      * dLam
            + -6.439     * Math.Pow(dPhi, 2) * Math.Pow(dLam, 2)
            + -0.032     * dPhi * dLam
            + 0.092      * Math.Pow(dLam, 4)
            + -0.054     * dPhi * Math.Pow(dLam, 4);

        // At the reference point both offsets are 0, so p and q are 0 and the result is exactly
        // (155000, 463000).
        var x = 155000 + p;
        var y = 463000 + q;

        return new Coordinate(x, y);
    }
}
