/*
 * Area helpers for polylines: GetAreaIn converts the spanned area from the document's units and
 * rounds it to two decimals, and GetAreaDisplay formats that area as text.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.AutoCADInterface.Entities;
using System;
using System.Globalization;

namespace MELDERIA.IxleRex.ViewModels.Extensions;

public static class InterfaceExtensions
{
    public static double GetAreaIn(this IPolyline polyline, IDocument document, Units units)
    {
        if (polyline != null && document != null)
        {
            var factor = UnitHelper.GetConversionFactor(document.Units, units);
            // The length factor is squared because area scales with the square of length; a null
            // polyline or document gives 0.
            return Math.Round(polyline.SpannedArea * factor * factor, 2);
        }
        return 0;
    }

    public static string GetAreaDisplay(this IPolyline polyline, IDocument document)
    {
        if (polyline != null)
        {
            var area = polyline.GetAreaIn(document, Units.Kilometers);

            // Below 0.01 km² the value is recomputed in square metres.
            if (area < 0.01)
            {
                // Invariant culture keeps a dot as the decimal separator whatever the user's
                // locale.
                return $"{polyline.GetAreaIn(document, Units.Meters).ToString(CultureInfo.InvariantCulture)} " + "m²";
            }
            else
            {
                return $"{area.ToString(CultureInfo.InvariantCulture)} " + "km²";
            }
        }
        return string.Empty;
    }
}
