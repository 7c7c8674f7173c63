/*
 * Converts an entity color into a brush for the UI. RGB colors with all components in 0–255 map
 * directly, and ACI indices in 0–255 go through the AutoCAD palette conversion. Index 256 gives a
 * transparent brush. Every other case yields black: unconvertible colors log a warning, and a
 * thrown exception is logged with the color's values.
 */
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Utils;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MELDERIA.IxleRex.ViewModels.Converters;

public class ColorConverter : IValueConverter
{
    /// <summary>
    /// Black brush returned for null input, out-of-range values and failures.
    /// </summary>
    private static SolidColorBrush DefaultColor { get; set; } = Brushes.Black; 

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var color = value as IEntityColor;
        if (color == null)
        {
            return DefaultColor;
        }
        return ConvertToColorBrush(color);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    private static SolidColorBrush ConvertToColorBrush(IEntityColor color)
    {
        try
        {
            if (color != null)
            {
                if (color.IsRGB)
                {
                    // An out-of-range component skips the return and falls through to the warning
                    // below.
                    if (IsValidColorNumber(color.R) && IsValidColorNumber(color.G) && IsValidColorNumber(color.B))
                    {
                        return new SolidColorBrush(System.Windows.Media.Color.FromRgb((byte)color.R, (byte)color.G, (byte)color.B));
                    }
                }
                else
                {
                    if (IsValidColorNumber(color.IndexAci))
                    {
                        AutoCADUtils.ConvertIndexAciToRgb(color.IndexAci, out var red, out var green, out var blue);
                        return new SolidColorBrush(System.Windows.Media.Color.FromRgb(red, green, blue));
                    }
                    else if (color.IndexAci == 256)
                    {
                        // Return a transparent color if the index equals 256 (BYLAYER).
                        return Brushes.Transparent;
                    }
                }
            }
            else
            {
                return DefaultColor;
            }
        }
        catch (Exception e)
        {
            // The doubled braces leave a literal {0} in the logged message text.
            Logger.LogException(
                e,
                $"An unexpected error occurred while trying to load the " +
                $"color with index {color.IndexAci}, RGB = {color.R},{color.G},{color.B}: {{0}}");
            return DefaultColor;
        }

        Logger.LogAction(LogLevel.LogWarning, "The color could not be converted to a color brush.");
        return DefaultColor;
    }

    /// <summary>
    /// Accepts 0 through 255 inclusive, the values that fit in a byte, so the byte casts above
    /// cannot wrap; 256 is rejected here.
    /// </summary>
    private static bool IsValidColorNumber(int value) => value >= (byte.MinValue) && value < (byte.MaxValue + 1);
}
