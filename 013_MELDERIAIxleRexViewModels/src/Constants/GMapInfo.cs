/*
 * Shared map settings: zoom is limited to 2–20 and starts at 8, and tiles come from OpenStreetMap
 * via server with cache. The start point equals the reference point used in
 * Conversions.ConvertToRd.
 */
using GMap.NET;
using GMap.NET.MapProviders;

namespace MELDERIA.IxleRex.ViewModels.Constants;

public static class GMapInfo
{
    public const int MinZoom = 2;
    public const int MaxZoom = 20;
    public const int ZoomDefault = 8;
    public static readonly AccessMode AccessMode = AccessMode.ServerAndCache;
    public static readonly MouseWheelZoomType MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
    public static readonly GMapProvider MapProvider = GMapProviders.OpenStreetMap;
    public static readonly PointLatLng BasePoint = new(52.1551744, 5.38720621);
}
