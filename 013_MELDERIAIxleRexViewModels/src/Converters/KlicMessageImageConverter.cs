/*
 * Selects the icon for a Klic message type. The images are set as converter properties, and only
 * one-way conversion is supported.
 */
using MELDERIA.IxleRex.Core.Enumerations;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
namespace MELDERIA.IxleRex.ViewModels.Converters;

public class KlicMessageImageConverter : IValueConverter
{
    /// <summary>
    /// Also the fallback image for unmatched input.
    /// </summary>
    public ImageSource ImageSourceUnknown { get; set; }

    public ImageSource ImageSourceDigging { get; set; }

    public ImageSource ImageSourceOrientation { get; set; }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Non-KlicMessageType values and any unlisted enum values fall back to the unknown image.
        if (value is KlicMessageType type)
        {
            switch (type)
            {
                case KlicMessageType.Unknown:
                    return ImageSourceUnknown;
                case KlicMessageType.DiggingMessage:
                    return ImageSourceDigging;
                case KlicMessageType.OrientationRequest:
                    return ImageSourceOrientation;
                default:
                    break;
            }
        }
        return ImageSourceUnknown;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
