#region Using Directives
using System.Collections.Generic;
using System.Globalization;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.ViewModels.Converters;
#endregion

namespace MELDERIA.IxleRex.UI;

/// <summary>
/// Gives non-UI code access to translated resource texts and to the same converters that the views
/// use.
/// </summary>
public class LanguageResourceManager : ILanguageResourceManager
{
    #region Attributes

    private readonly CheckerFeedbackConverter _checkerFeedbackConverter;
    private readonly BoolToStringConverter _boolToStringConverter;
    private readonly LineWeightToStringConverter _lineWeightToStringConverter;

    #endregion
    #region Constructors

    /// <summary>
    /// Initialize the manager with its converters.
    /// </summary>
    public LanguageResourceManager()
    {
        _checkerFeedbackConverter = new CheckerFeedbackConverter();
        _boolToStringConverter = new BoolToStringConverter();
        _lineWeightToStringConverter = new LineWeightToStringConverter();  
    }

    #endregion

    #region Translate

    /// <summary>
    /// Get a translated string.
    /// </summary>
    /// <param name="mainGroup">The first string of the key (e.g. PdokLayers).</param>
    /// <param name="topic">The second string of the key (e.g. BGT).</param>
    /// <param name="subTopics">The third string of the key (e.g. NL_NBW_Gemeentegrenzen).</param>
    public string GetTranslatedTextValue(string mainGroup, string topic, params string[] subTopics)
    {
        // Key parts are joined with underscores, e.g. ("PdokLayers", "BGT", "X") gives
        // "PdokLayers_BGT_X".
        string key = $"{mainGroup}_{topic}";

        foreach (string subTopic in subTopics)
        {
            key += $"_{subTopic}";
        }

        return GetTranslatedValueByKey(key);
    }

    /// <summary>
    /// Get a translated string by the key.
    /// </summary>
    /// <param name="key">The key in the resx file.</param>
    public string GetTranslatedValueByKey(string key)
    {
        return Resource.GetTranslatedValueByKey(key);
    }

    /// <summary>
    /// Convert the checker feedback to a single string.
    /// </summary>
    /// <param name="checkerFeedback">The enumeration of checker feedback to convert.</param>
    public string ConvertCheckerFeedback(IEnumerable<string> checkerFeedback)
    {
        // ToString throws if the converter returns null.
        return _checkerFeedbackConverter.Convert(checkerFeedback, typeof(string), null,
            CultureInfo.InvariantCulture).ToString();
    }

    /// <summary>
    /// Convert the boolean argument to Yes or No.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    public string ConvertBooleanToYesNo(bool value)
    {
        // The BoolToStringConverter already is flexible enough to handle cultures. True and false just need to be passed in the right way.
        _boolToStringConverter.TrueString = GetTranslatedValueByKey("Boolean_Yes");
        // The texts are fetched again on every call, so a change of language takes effect the next
        // time this is called.
        _boolToStringConverter.FalseString = GetTranslatedValueByKey("Boolean_No");

        return _boolToStringConverter.Convert(value, typeof(string), null, CultureInfo.InvariantCulture).ToString();
    }

    /// <summary>
    /// Convert the line weight double value to a string.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    public string ConvertLineWeightToString(double value)
    {
        // The invariant culture is passed, so the result does not follow the user's number format.
        return _lineWeightToStringConverter.Convert(value, typeof(string), null, CultureInfo.InvariantCulture).ToString();
    }

    #endregion
}
