// Stand-in for GMap.NET (core types): only the members that the code calls.
namespace GMap.NET;

public enum AccessMode
{
    ServerAndCache
}

public enum MouseWheelZoomType
{
    MousePositionAndCenter
}

public struct PointLatLng
{
    public static readonly PointLatLng Empty = new();

    private readonly bool _notEmpty;

    public PointLatLng(double lat, double lng)
    {
        Lat = lat;
        Lng = lng;
        _notEmpty = true;
    }

    public double Lat { get; }
    public double Lng { get; }
    public bool IsEmpty => !_notEmpty;

    public static PointLatLng operator -(PointLatLng point, SizeLatLng size) =>
        new(point.Lat - size.HeightLat, point.Lng - size.WidthLng);
}

public struct SizeLatLng
{
    public SizeLatLng(double heightLat, double widthLng)
    {
        HeightLat = heightLat;
        WidthLng = widthLng;
    }

    public double HeightLat { get; }
    public double WidthLng { get; }
}

/// <summary>Area from a corner (the lowest latitude and longitude) spanning the size north- and eastwards.</summary>
public struct RectLatLng
{
    public RectLatLng(PointLatLng location, SizeLatLng size)
    {
        Location = location;
        Size = size;
    }

    public PointLatLng Location { get; }
    public SizeLatLng Size { get; }
    /// <summary>
    /// Center lies half the height north of Location here, because this stub takes Location as the
    /// southern corner; in GMap.NET, Location is the top-left corner and Center lies half the
    /// height south of it.
    /// </summary>
    public PointLatLng Center => new(Location.Lat + Size.HeightLat / 2, Location.Lng + Size.WidthLng / 2);
}

public struct GPoint
{
    public GPoint(long x, long y)
    {
        X = x;
        Y = y;
    }

    public long X { get; }
    public long Y { get; }
}

/// <summary>Web Mercator (256-pixel tiles): lat/lng to world pixels at a zoom level and back.</summary>
public static class MercatorProjection
{
    public const double MinLatitude = -85.05112878;
    public const double MaxLatitude = 85.05112878;
    public const int TileSize = 256;

    public static double MapSize(double zoom) => TileSize * Math.Pow(2, zoom);

    public static (double X, double Y) ToPixel(PointLatLng point, double zoom)
    {
        var size = MapSize(zoom);
        var lat = Math.Min(Math.Max(point.Lat, MinLatitude), MaxLatitude);
        var sinLat = Math.Sin(lat * Math.PI / 180);
        var x = (point.Lng + 180) / 360 * size;
        var y = (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * size;
        return (x, y);
    }

    public static PointLatLng FromPixel(double x, double y, double zoom)
    {
        var size = MapSize(zoom);
        var lng = x / size * 360 - 180;
        var n = Math.PI - 2 * Math.PI * y / size;
        var lat = 180 / Math.PI * Math.Atan(Math.Sinh(n));
        return new PointLatLng(lat, lng);
    }
}
