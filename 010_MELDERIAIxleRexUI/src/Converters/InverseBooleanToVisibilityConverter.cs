using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MELDERIA.IxleRex.UI.Converters
{
    /// <summary>
    /// Shows an element while the bound value is false and collapses it while it is true.
    /// </summary>
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility != Visibility.Visible;
        }
    }
}
