using MELDERIA.IxleRex.Core.Enumerations;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MELDERIA.IxleRex.ViewModels.Converters;

/// <summary>
/// Shows a line weight in millimetres (e.g. 0.25 gives "0.25 mm"); the negative special values
/// give their LineWeight name (ByLayer, ByBlock, ByLineWeightDefault).
/// </summary>
public class LineWeightToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not double lineWeight)
        {
            return string.Empty;
        }

        if (lineWeight < 0)
        {
            return ((LineWeight)(int)Math.Round(lineWeight * 100)).ToString();
        }

        return string.Format(culture ?? CultureInfo.InvariantCulture, "{0:0.00} mm", lineWeight);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
