using Newtonsoft.Json;

namespace MELDERIA.Desktop.Common.Extensions;

public static class ObjectExtensions
{
    /// <summary>
    /// Deep copy through a JSON round trip of the object's runtime type.
    /// </summary>
    public static T Clone<T>(this T source)
    {
        if (source == null) return default;
        return (T)JsonConvert.DeserializeObject(JsonConvert.SerializeObject(source), source.GetType());
    }
}
