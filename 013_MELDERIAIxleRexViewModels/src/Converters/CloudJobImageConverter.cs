/*
 * Chooses the icon for a cloud job type in bindings. The images are set as properties on the
 * converter instance, and only one-way conversion is supported.
 */
using MELDERIA.IxleRex.ViewModels.Enumerations;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MELDERIA.IxleRex.ViewModels.Converters;

public class CloudJobImageConverter : IValueConverter
{
    /// <summary>
    /// Also serves as the fallback image for unmatched input.
    /// </summary>
    public ImageSource ImagePathMap { get; set; }

    public ImageSource ImagePathBAG3D { get; set; }

    public ImageSource ImagePathAerial { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Non-CloudJobType values and any enum value not listed below all fall back to the map
        // image.
        if (value is CloudJobType type)
        {
            switch (type)
            {
                case CloudJobType.Map:
                    return ImagePathMap;
                case CloudJobType.BAG3D:
                    return ImagePathBAG3D;
                case CloudJobType.Aerial:
                    return ImagePathAerial;
                default:
                    break;
            }
        }
        return ImagePathMap;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
