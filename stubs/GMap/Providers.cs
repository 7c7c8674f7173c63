// Stand-in for GMap.NET (map providers and geocoding entity): only the members that the code calls.
namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
        public static string UserAgent = "GMap.NET stand-in";
    }

    public class OpenStreetMapProvider : GMapProvider
    {
    }

    public static class GMapProviders
    {
        public static readonly OpenStreetMapProvider OpenStreetMap = new();
    }
}

namespace GMap.NET.Entity
{
    /// <summary>One result of an OpenStreetMap (Nominatim) search, as it comes in the JSON.</summary>
    public class OpenStreetMapGeocodeEntity
    {
        public double lat { get; set; }
        public double lon { get; set; }
    }
}
