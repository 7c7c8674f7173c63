/*
 * Picks a text color for a background brush. Dark backgrounds get light text, while light
 * backgrounds or values that are not a SolidColorBrush get dark text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MELDERIA.IxleRex.ViewModels.Converters;

public class ForegroundConverter : IValueConverter
{
    public SolidColorBrush LightColor { get; set; }

    public SolidColorBrush DarkColor { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is SolidColorBrush brush)
        {
            if(!IsBackgroundLight(brush))
            {
                return LightColor;
            }
            else
            { 
                return DarkColor; 
            }
        }

       return DarkColor;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Uses the linear ScR, ScG and ScB channels; for example, white gives 1.0 and counts as light,
    /// while pure blue gives 0.0722 and counts as dark.
    /// </summary>
    private bool IsBackgroundLight(SolidColorBrush backgroundColor)
    {
        // Relative luminance (WCAG)
       var luminance = 0.2126 * backgroundColor.Color.ScR +
                         0.7152 * backgroundColor.Color.ScG +
                         0.0722 * backgroundColor.Color.ScB;

        // Achtergrond is licht als luminance > 0.5
        return luminance > 0.5;
    }
}
