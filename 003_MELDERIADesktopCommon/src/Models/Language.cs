using Newtonsoft.Json;

namespace MELDERIA.Desktop.Common.Models;

/// <summary>
/// A UI language, identified by its culture name; two instances with the same culture are equal.
/// </summary>
public class Language
{
    [JsonConstructor]
    public Language(string cultureInfoName)
    {
        CultureInfoName = cultureInfoName;
    }

    public string CultureInfoName { get; }

    public static Language EnglishUS() => new Language("en-US");

    public static Language NederlandsNL() => new Language("nl-NL");

    public override bool Equals(object obj) => obj is Language other && other.CultureInfoName == CultureInfoName;

    public override int GetHashCode() => CultureInfoName?.GetHashCode() ?? 0;

    public override string ToString() => CultureInfoName;

    public static bool operator ==(Language left, Language right) => Equals(left, right);

    public static bool operator !=(Language left, Language right) => !Equals(left, right);
}
