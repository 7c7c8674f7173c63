/*
 * Converts an AutoCAD Color Index into red, green and blue bytes through the AutoCAD color API.
 */
using Autodesk.AutoCAD.Colors;
using MELDERIA.IxleRex.AutoCADInterface.Utils;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils;

public class ColorUtils : IColorUtils
{
    public void ConvertIndexAci(short indexAci, out byte r, out byte g, out byte b)
    {
        var color = Color.FromColorIndex(ColorMethod.ByAci, indexAci);
        // A ByLayer color (index 256) has no RGB value of its own, so white is reported instead.
        if (color.IsByLayer)
        {
            r = 255;
            g = 255;
            b = 255;
            return;
        }

        r = color.ColorValue.R;
        g = color.ColorValue.G;
        b = color.ColorValue.B;
    }
}
