using MELDERIA.IxleRex.Core.Interfaces;

namespace MELDERIA.IxleRex.Tests.Support;

/// <summary>
/// Takes the place of the WPF LanguageResourceManager (010), which can't load under Mono: each text is its key, so tests
/// can see which text the program asked for.
/// </summary>
public sealed class TestTexts : ILanguageResourceManager
{
    public string ConvertBooleanToYesNo(bool value) => value ? "Yes" : "No";
    public string ConvertCheckerFeedback(IEnumerable<string> checkerFeedback) => string.Join("; ", checkerFeedback);
    public string ConvertLineWeightToString(double value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    /// <summary>The keys of the texts asked for, in order.</summary>
    public System.Collections.Concurrent.ConcurrentQueue<string> Asked { get; } = new();
    public string GetTranslatedTextValue(string mainGroup, string topic, params string[] subTopics)
    {
        var key = string.Join("_", new[] { mainGroup, topic }.Concat(subTopics));
        Asked.Enqueue(key);
        return key;
    }
    public string GetTranslatedValueByKey(string key) => key;
}
