/*
 * Declares the map operations a view model can call: get and set the zoom, clear markers, draw
 * circles and polygons from points, and search by text.
 */
using GMap.NET;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    public interface IGMapControl
    {
        double Zoom { get; set; }

        void ClearMarkers();
        void CreateUpdateCircle(PointLatLng pointLatLng);
        void CreateUpdatePolygon(PointLatLng latLngPoint);
        void DrawCircle(IEnumerable<Point> localPoints);
        bool Search(string searchTerm);
    }
}
