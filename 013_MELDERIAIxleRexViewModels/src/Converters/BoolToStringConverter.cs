using System;
using System.Globalization;
using System.Windows.Data;

namespace MELDERIA.IxleRex.ViewModels.Converters;

/// <summary>
/// Shows a boolean as one of two texts; anything else gives an empty string.
/// </summary>
public class BoolToStringConverter : IValueConverter
{
    public string TrueString { get; set; } = bool.TrueString;

    public string FalseString { get; set; } = bool.FalseString;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is bool b ? (b ? TrueString : FalseString) : string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value as string == TrueString;
    }
}
