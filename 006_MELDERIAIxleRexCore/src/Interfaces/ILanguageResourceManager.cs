/*
 * Converts values to display text: booleans, a sequence of checker feedback strings into one
 * string, line weights, and translations by key or by main group, topic and any number of
 * subtopics.
 */
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface ILanguageResourceManager
    {
        string ConvertBooleanToYesNo(bool value);

        string ConvertCheckerFeedback(IEnumerable<string> checkerFeedback);

        string ConvertLineWeightToString(double value);

        string GetTranslatedTextValue(string mainGroup, string topic, params string[] subTopics);

        string GetTranslatedValueByKey(string key);
    }
}
