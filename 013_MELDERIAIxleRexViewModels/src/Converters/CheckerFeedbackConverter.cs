/*
 * Turns a list of checker feedback entries into one translated, newline-separated text for
 * display. Any other value yields an empty string, and converting back is not supported.
 */
using MELDERIA.Desktop.Common.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace MELDERIA.IxleRex.ViewModels.Converters;

public class CheckerFeedbackConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var translatedText = string.Empty;
        if (value is IEnumerable<string> feedbackEntryList)
        {
            foreach (var entry in feedbackEntryList)
            {
                // A separator is added only after non-empty accumulated text, so the result never
                // starts with a newline.
                if(!string.IsNullOrEmpty(translatedText))
                {
                    translatedText += "\n";

                }

                // Entries take the form code, code:arg1 or code:arg1:arg2. The code must parse as
                // a CheckerFeedback value, and its enum name builds the translation key. For
                // example, an entry of a parsable code followed by ":5" fills placeholder {0} of
                // that translation with "5".
                var entryParts = entry.Split(':');

                if (Enum.TryParse(entryParts.First(), out MELDERIA.IxleRex.Interfaces.Enumerations.Nlcs.CheckerFeedback feedback))
                {
                    var translatedInfo = Resource.GetTranslatedValueByKey($"Enums_CheckerFeedback_{feedback}");

                    if (entryParts.Length == 2)
                    {
                        var value1 = entryParts[1]; // One parameter
                        translatedText += string.Format(translatedInfo, value1);
                    }
                    else if (entryParts.Length == 3)
                    {
                        var value1 = entryParts[1];
                        var value2 = entryParts[2]; // Two parameters
                        translatedText += string.Format(translatedInfo, value1, value2);
                    }
                    else
                    {
                        // With no arguments, or with more than two, the translation is appended
                        // without any values filled in.
                        translatedText += translatedInfo;
                    }
                }
                else
                {
                    // An unparsable code adds a generic unknown-entry text rather than failing the
                    // whole conversion.
                    translatedText += string.Format(Resource.GetTranslatedValueByKey("Enums_CheckerFeedback_UnknownEntry"));
                }
            }
        }

        return translatedText;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
