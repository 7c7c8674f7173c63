// Stand-in for GMap.NET.WindowsPresentation: a plain WPF map control holding position, zoom and markers (no tiles drawn).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GMap.NET.WindowsPresentation;

public interface IShapable
{
    List<PointLatLng> Points { get; }
}

public class GMapMarker
{
    public UIElement Shape { get; set; }
}

public class GMapPolygon : GMapMarker, IShapable
{
    public GMapPolygon(IEnumerable<PointLatLng> points)
    {
        Points = new List<PointLatLng>(points);
    }

    public List<PointLatLng> Points { get; set; }
}

public class GMapControl : ItemsControl
{
    public MouseButton DragButton = MouseButton.Right;

    private double _zoom = 2;

    public int MinZoom { get; set; } = 2;
    public int MaxZoom { get; set; } = 17;
    public bool CanDragMap { get; set; } = true;
    public MouseWheelZoomType MouseWheelZoomType { get; set; } = MouseWheelZoomType.MousePositionAndCenter;
    public PointLatLng Position { get; set; }
    public ObservableCollection<GMapMarker> Markers { get; } = new();

    public double Zoom
    {
        get => _zoom;
        set => _zoom = Math.Min(Math.Max(value, MinZoom), MaxZoom);
    }

    public GPoint FromLatLngToLocal(PointLatLng point)
    {
        var (x, y) = MercatorProjection.ToPixel(point, Zoom);
        var (cx, cy) = MercatorProjection.ToPixel(Position, Zoom);
        return new GPoint((long)Math.Round(x - cx + ActualWidth / 2), (long)Math.Round(y - cy + ActualHeight / 2));
    }

    public PointLatLng FromLocalToLatLng(int x, int y)
    {
        var (cx, cy) = MercatorProjection.ToPixel(Position, Zoom);
        return MercatorProjection.FromPixel(cx + x - ActualWidth / 2, cy + y - ActualHeight / 2, Zoom);
    }

    /// <summary>Centres on the rectangle and takes the highest whole zoom at which it fits in the control.</summary>
    public bool SetZoomToFitRect(RectLatLng rect)
    {
        var corner = new PointLatLng(rect.Location.Lat + rect.Size.HeightLat, rect.Location.Lng + rect.Size.WidthLng);
        var zoom = MaxZoom;
        for (; zoom > MinZoom; zoom--)
        {
            var (x1, y1) = MercatorProjection.ToPixel(rect.Location, zoom);
            var (x2, y2) = MercatorProjection.ToPixel(corner, zoom);
            if (Math.Abs(x2 - x1) <= ActualWidth && Math.Abs(y2 - y1) <= ActualHeight)
            {
                break;
            }
        }

        Position = rect.Center;
        Zoom = zoom;
        // This stub always returns true; GMap.NET's SetZoomToFitRect returns false when it finds
        // no zoom level that fits the rectangle, and then leaves position and zoom unchanged.
        return true;
    }

    /// <summary>Builds the marker's shape as a closed path through its points in local pixels.</summary>
    public void RegenerateShape(IShapable shapable)
    {
        var figure = new PathFigure { IsClosed = true };
        var first = true;
        foreach (var point in shapable.Points)
        {
            var local = FromLatLngToLocal(point);
            var wpfPoint = new Point(local.X, local.Y);
            if (first)
            {
                figure.StartPoint = wpfPoint;
                first = false;
            }
            else
            {
                figure.Segments.Add(new LineSegment(wpfPoint, true));
            }
        }

        var path = new Path
        {
            Data = new PathGeometry(new[] { figure }),
            Stroke = Brushes.MidnightBlue,
            StrokeThickness = 2,
            Fill = new SolidColorBrush(Color.FromArgb(64, 25, 25, 112))
        };

        if (shapable is GMapMarker marker)
        {
            marker.Shape = path;
        }
    }
}
