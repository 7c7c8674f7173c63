/*
 * Connects a GMap.NET map control to an IMapViewModel for drawing selection shapes and finding
 * places. Left-button clicks that are not drags become latitude/longitude points for the view
 * model, while CreateUpdatePolygon and CreateUpdateCircle grow one shared polygon marker and point
 * list. A circle is fixed by a center and an edge point handed to the view model in pixels;
 * DrawCircle turns pixel points into the finished polygon. Searches geocode text through
 * OpenStreetMap Nominatim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GMap.NET;
using GMap.NET.Entity;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Newtonsoft.Json;
using MELDERIA.Desktop.Common.Enumerations;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.ViewModels.Constants;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Pdok;
using Clr = System.Windows.Media.Color;
using Point = System.Windows.Point;
using SysColors = System.Windows.Media.Colors;
using GMapControl = GMap.NET.WindowsPresentation.GMapControl;
using GMapMarker = GMap.NET.WindowsPresentation.GMapMarker;
using GMapPolygon = GMap.NET.WindowsPresentation.GMapPolygon;

namespace MELDERIA.IxleRex.UI.Pdok
{
    public class GMapControlWrapper : IGMapControl
    {
        /// <summary>
        /// Created on first use by Client and shared by all instances, with one base address and
        /// User-Agent header.
        /// </summary>
        private static HttpClient _client;
        private readonly GMapControl _mapControl;
        private readonly IMapViewModel _mapViewModel;

        private GMapPolygon _polygon;        
        private List<PointLatLng> _polygonPoints;
        /// <summary>
        /// Null means the next CreateUpdateCircle call starts a new circle instead of finishing
        /// one.
        /// </summary>
        private PointLatLng? _circleCenter;
        /// <summary>
        /// Press position in pixels, compared on release to tell a click from a drag.
        /// </summary>
        private Point _mouseDownPoint;

        public GMapControlWrapper(GMapControl mapControl, IMapViewModel mapViewModel)
        {
            GMapProvider.UserAgent = "MELDERIA, IXLEREX";
            _mapControl = mapControl;
            _mapViewModel = mapViewModel;

            _mapControl.MouseLeftButtonDown += MapControl_MouseLeftButtonDown;
            _mapControl.MouseLeftButtonUp += MapControl_MouseLeftButtonUp;
        }

        /// <summary>
        /// Unhooks the map's mouse events, so a replaced wrapper no longer feeds clicks to its view
        /// model.
        /// </summary>
        public void Detach()
        {
            _mapControl.MouseLeftButtonDown -= MapControl_MouseLeftButtonDown;
            _mapControl.MouseLeftButtonUp -= MapControl_MouseLeftButtonUp;
        }

        public double Zoom
        {
            get => _mapControl.Zoom;
            set
            {
                // Values outside MinZoom..MaxZoom are ignored, not clamped, leaving the zoom
                // unchanged.
                if (value >= _mapControl.MinZoom && value <= _mapControl.MaxZoom)
                {
                    _mapControl.Zoom = value;
                }
            }
        }

        private HttpClient Client
        {
            get
            {
                if (_client == null)
                {
                    _client = new HttpClient
                    {
                        BaseAddress = new Uri("https://nominatim.openstreetmap.org/")
                    };
                    _client.DefaultRequestHeaders.Add("User-Agent", "MELDERIA IXLEREX");
                }

                return _client;
            }
        }

        public void CreateUpdatePolygon(PointLatLng latLngPoint)
        {
            if (_polygon == null)
            {
                CreatePolygon(latLngPoint);
            }
            else
            {
                UpdatePolygon(latLngPoint);
            }
        }

        /// <summary>
        /// The first call fixes the center; the next, with the center still set, treats its point
        /// as the circle's edge.
        /// </summary>
        public void CreateUpdateCircle(PointLatLng pointLatLng)
        {
            if (_circleCenter == null)
            {
                StartCircle(pointLatLng);
            }
            else
            {
                GenerateCircle(pointLatLng);
            }
        }

        /// <summary>
        /// Does nothing unless a shape exists; otherwise removes every marker on the map, not just
        /// the polygon, and clears the view model's selection.
        /// </summary>
        public void ClearMarkers()
        {
            if (_polygon != null)
            {
                _mapControl.Markers.Clear();
                _polygon = null;
                _polygonPoints = null;
                _mapViewModel.ClearSelection();
            }
        }

        /// <summary>
        /// Pixel coordinates are truncated to int, so (10.7, 20.2) converts from pixel (10, 20).
        /// Clearing the center makes the next CreateUpdateCircle start a new circle; a null or
        /// empty list changes nothing.
        /// </summary>
        public void DrawCircle(IEnumerable<Point> localPoints)
        {
            if (localPoints != null && localPoints.Any())
            {
                _polygonPoints = localPoints.Select(p => _mapControl.FromLocalToLatLng((int)p.X, (int)p.Y)).ToList();
                _polygon = new GMapPolygon(_polygonPoints);
                _mapControl.Markers.Add(_polygon);
                _mapViewModel.AddPolyon(_polygonPoints);
                _circleCenter = null;
            }
        }

        public bool Search(string searchTerm)
        {
            // Blocks the calling thread until the thread-pool lookup, including the network reply,
            // completes.
            var pointLatLng = Task.Run(() => GetPositionByKeywords(searchTerm)).GetAwaiter().GetResult();

            if (!pointLatLng.IsEmpty)
            {
                _mapControl.Position = pointLatLng;
                // A rectangle 0.04 degrees on each side, offset 0.02 degrees from the found point,
                // drives the fit.
                var rect = new RectLatLng(_mapControl.Position - new SizeLatLng(0.02, 0.02), new SizeLatLng(0.04, 0.04));
                _mapControl.SetZoomToFitRect(rect); //force a zoom computation based on the selection rect and the control size

                return true;
            }

            Logger.LogAction(LogLevel.LogWarning,
                $@"Location with search term {searchTerm} could not be found.");
            return false;
        }

        public async Task<PointLatLng> GetPositionByKeywords(string searchTerm)
        {
            try
            {
                // Spaces become '+', so "Main Street 1" requests
                // search?q=Main+Street+1&format=json; only the first match is used.
                var osmGeocodingPoints = JsonConvert.DeserializeObject<List<OpenStreetMapGeocodeEntity>>(
                    await Client.GetStringAsync($@"search?q={searchTerm.Replace(" ", "+")}&format=json"));

                if (osmGeocodingPoints?.Count > 0)
                {
                    return new PointLatLng(osmGeocodingPoints.First().lat, osmGeocodingPoints.First().lon);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            // Reached on a null or empty result and on any exception, network or JSON, which is
            // swallowed.
            return PointLatLng.Empty;
        }

        private void CreatePolygon(PointLatLng startPoint)
        {
            // UpdatePolygon adds the start point again, so a new polygon holds two equal points,
            // which RegeneratePolyon draws as a thick dark blue mark.
            _polygonPoints = new List<PointLatLng> { startPoint };
            _polygon = new GMapPolygon(_polygonPoints);
            _mapControl.Markers.Add(_polygon);
            UpdatePolygon(startPoint);
        }

        // Updates the polygon when the mouse is used to draw extract areas
        private void UpdatePolygon(PointLatLng latLngPoint)
        {
            _polygonPoints.Add(latLngPoint);
            _polygon.Points = _polygonPoints;
            RegeneratePolyon();
        }

        /// <summary>
        /// Example: after the first click the list is [p, p], count 2, giving a dark blue stroke 8
        /// thick with no effect; after a second click, [p, p, q], only the thickness 4 is set.
        /// </summary>
        private void RegeneratePolyon()
        {
            _mapControl.RegenerateShape(_polygon);
            (_polygon.Shape as System.Windows.Shapes.Path).StrokeThickness = 4;

            if (_polygonPoints.Count() == 2)
            {
                (_polygon.Shape as System.Windows.Shapes.Path).Stroke = System.Windows.Media.Brushes.DarkBlue;
                (_polygon.Shape as System.Windows.Shapes.Path).StrokeThickness = 8;
                (_polygon.Shape as System.Windows.Shapes.Path).Effect = null;
            }
        }

        private void StartCircle(PointLatLng center)
        {
            // Removes an earlier shape and selection before the circle starts.
            ClearMarkers();
            _circleCenter = center;

            _polygonPoints = new List<PointLatLng> { center, center };
            _polygon = new GMapPolygon(_polygonPoints);
            _mapControl.Markers.Add(_polygon);
            _mapControl.RegenerateShape(_polygon);

            (_polygon.Shape as System.Windows.Shapes.Path).Stroke = System.Windows.Media.Brushes.DarkBlue;
            (_polygon.Shape as System.Windows.Shapes.Path).StrokeThickness = 8;
            (_polygon.Shape as System.Windows.Shapes.Path).Effect = null;
        }

        private void GenerateCircle(PointLatLng boundaryPoint)
        {
            if (_circleCenter != null)
            {
                // Both points go out as local pixels, the space DrawCircle accepts.
                _mapViewModel.ApproximateCircle(_mapControl.FromLatLngToLocal((PointLatLng)_circleCenter),
                    _mapControl.FromLatLngToLocal(boundaryPoint));
            }
        }

        private void MapControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _mouseDownPoint = e.GetPosition(_mapControl);
        }

        // Only add a point to the item if it was a click (not a drag)
        private void MapControl_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var mouseUpPoint = e.GetPosition(_mapControl);
            // A release beyond the system drag threshold on either axis is a map pan, since the
            // map drags with the left button.
            if (Math.Abs(_mouseDownPoint.X - mouseUpPoint.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(_mouseDownPoint.Y - mouseUpPoint.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // Pixels are truncated to int first.
            var latLngPoint = _mapControl.FromLocalToLatLng((int)mouseUpPoint.X, (int)mouseUpPoint.Y);
            _mapViewModel.AddPoint(latLngPoint);
        }
    }
}
