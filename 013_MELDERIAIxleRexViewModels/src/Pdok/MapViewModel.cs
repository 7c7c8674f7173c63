/*
 * Backs a map view where the user marks an area, either as a polygon of clicked points or as a
 * circle, and inserts the polygon into the active drawing as a polyline. Clicked points are
 * converted to RD coordinates with Conversions.ConvertToRd and kept in _selectedPolygon, while the
 * IGMapControl in MapControl draws markers. Switching a draw mode off clears the selection, and
 * ClearSelection resets both the list and the control's markers. InsertSelection closes the ring
 * and draws it inside a transaction, on a layer looked up by name through _nlcsService, then zooms
 * to it.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GMap.NET;
using GMap.NET.MapProviders;
using MELDERIA.Desktop.Common.Models;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Constants;
using MELDERIA.IxleRex.ViewModels.Extensions;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Linq;
using System.Collections.Generic;
using MELDERIA.Desktop.Common.Extensions;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public class MapViewModel : ViewModelBase, IMapViewModel
    {
        private double _zoom;
        private PointLatLng? _position;
        private bool _drawPolygon;
        private List<ICoordinate> _selectedPolygon;
        private bool _drawCircle;
        private bool _hasLocationBeenFound;

        private readonly IDocumentManager _documentManager;
        private readonly IDrawHandler _drawHandler;
        private readonly INlcsService _nlcsService;
        private readonly IMessageHandler _errorHandler;

        public MapViewModel(IDocumentManager documentManager, IDrawHandler drawHandler, INlcsService nlcsService, IMessageHandler errorHandler)
        {
            _selectedPolygon = new List<ICoordinate>();

            // Setting DrawCircle to false would clear the selection, but MapControl is still null
            // here, so ClearSelection does nothing.
            DrawPolygon = true;
            DrawCircle = false;

            CommandClear = new RelayCommand((_) =>
            {
                ClearSelection();
            }, null, "");

            CommandInsert = new RelayCommand(async (_) =>
            {
                await InsertSelection();
            }, null, "Kaart - Invoegen selectie");

            // Flips both flags. Since they start opposite they stay opposite, and whichever one
            // becomes false clears the current selection through its setter.
            CommandToggleDrawMode = new RelayCommand((_) =>
            {
                DrawCircle = !DrawCircle;
                DrawPolygon = !DrawPolygon;
            }, null, "Kaart - Toggle selectie modus", new Dictionary<string, Func<object, object>>
            {
                {"Selectie", x => DrawCircle ? "Polygon" : "Cirkel"}
            });

            CommandSearch = new RelayCommand((_) =>
            {
                // A null search term is passed as empty. The result drives HasLocationBeenFound,
                // which starts as true.
                HasLocationBeenFound = MapControl.Search(SearchTerm ?? string.Empty);
            }, null, "Kaart - Zoeken", new Dictionary<string, Func<object, object>>
            {
                {"Zoekterm", x => SearchTerm }
            });

            CommandZoomIn = new RelayCommand((_) =>
            {
                // Zooming goes through the map control, not the Zoom property of this view model.
                MapControl.Zoom++;
            }, null, "");

            CommandZoomOut = new RelayCommand((_) =>
            {
                MapControl.Zoom--;
            }, null, "");

            _documentManager = documentManager;
            _drawHandler = drawHandler;
            _nlcsService = nlcsService;
            _errorHandler = errorHandler;

            HasLocationBeenFound = true;
        }

        public ICommand CommandClear { get; set; }
        public ICommand CommandInsert { get; set; }
        public ICommand CommandToggleDrawMode { get; set; }
        public ICommand CommandSearch { get; set; }
        public ICommand CommandZoomIn { get; set; }
        public ICommand CommandZoomOut { get; set; }
        public bool DrawPolygon
        {
            get => _drawPolygon;
            set
            {
                _drawPolygon = value;
                NotifyPropertiesChanged(nameof(DrawPolygon));

                if (!_drawPolygon)
                {
                    ClearSelection();
                }
            }
        }

        public bool DrawCircle
        {
            get => _drawCircle;
            set
            {
                _drawCircle = value;
                NotifyPropertiesChanged(nameof(DrawCircle));

                if (!_drawCircle)
                {
                    ClearSelection();
                }
            }
        }

        public GMapProvider MapProvider { get { return GMapInfo.MapProvider; } }

        public double Zoom
        {
            get
            {
                // Any value outside 2 to 20, including the initial 0, is replaced by 8 on read;
                // for example, a stored 25 reads back as 8.
                if (_zoom < 2 || _zoom > 20)
                {
                    _zoom = 8;
                }

                return _zoom;
            }
            set
            {
                _zoom = value;
                NotifyPropertyChanged(nameof(Zoom));
            }
        }

        public PointLatLng Position
        {
            get
            {
                // Lazily defaults to GMapInfo.BasePoint. The setter raises no change notification.
                if (!_position.HasValue)
                {
                    _position = GMapInfo.BasePoint;
                }

                return _position.Value;
            }
            set => _position = value;
        }

        public string SearchTerm { get; set; }
        public bool HasLocationBeenFound
        {
            get => _hasLocationBeenFound;
            set
            {
                _hasLocationBeenFound = value;
                NotifyPropertiesChanged(nameof(HasLocationBeenFound));
            }
        }

        public IEnumerable<ICoordinate> SelectedPolygon
        {
            get => _selectedPolygon;
            // Incoming sequences are copied into a new list, so lazy LINQ queries are evaluated
            // once and later AddPoint calls do not touch the caller's collection; null stays null.
            set => _selectedPolygon = value == null? null : value.ToList();
        }

        /// <summary>
        /// The zoom, search and circle-drawing calls dereference this without a null check, so it
        /// has to be assigned before they run.
        /// </summary>
        public IGMapControl MapControl { get; set; }

        public async Task InsertSelection()
        {
            // A null or empty selection, a layer that is not found, or no active document each
            // make this return without drawing anything or showing a message.
            if (SelectedPolygon != null && SelectedPolygon.Any())
            {
                ISearchResult layer = await _nlcsService.FindLayerByName("X-XX-AL-GRENS_PROJECT-G");
                if (layer != null && layer.HasBeenFound)
                {
                    // Closes the ring by repeating the first point, so clicks A, B, C become A, B,
                    // C, A. The list is changed before drawing, so after a failed insert the last
                    // entry is already the first object and a retry adds nothing.
                    if (_selectedPolygon.First() != _selectedPolygon.Last())
                    {
                        _selectedPolygon.Add(_selectedPolygon.First());
                    }

                    if (_documentManager.ActiveDocument != null)
                    {
                        // The transaction is committed only when the polyline was created. On
                        // failure it is disposed uncommitted and the selection stays in place.
                        using (var transaction = _documentManager.ActiveDocument.StartTransaction(true))
                        {
                            var polyLine = _drawHandler.CreatePolyline(SelectedPolygon, layer.Layer);

                            if (polyLine != null)
                            {
                                _documentManager.ZoomTo(polyLine, true);
                                ClearSelection();
                                transaction.Commit();
                            }
                            else
                            {
                                _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), "MapViewer_InsertFailed");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without a map control nothing is cleared, so the stored points remain as well.
        /// </summary>
        public void ClearSelection()
        {
            if (MapControl != null)
            {
                SelectedPolygon = new List<ICoordinate>();
                MapControl.ClearMarkers();
            }
        }

        public void AddPoint(PointLatLng pointLatLng)
        {
            // In polygon mode each click is stored in RD coordinates, while the map control
            // receives the raw latitude and longitude. Circle mode stores no points and only asks
            // the control to draw.
            if (DrawPolygon)
            {
                _selectedPolygon.Add(Conversions.ConvertToRd(pointLatLng.Lat, pointLatLng.Lng));
                MapControl?.CreateUpdatePolygon(pointLatLng);
            }
            else if (DrawCircle)
            {
                MapControl?.CreateUpdateCircle(pointLatLng);
            }
        }

        public void AddPolyon(IEnumerable<PointLatLng> polygonPoints)
        {
            // Replaces the whole selection rather than appending to it, converting each point to
            // RD.
            SelectedPolygon = polygonPoints.Select(x => Conversions.ConvertToRd(x.Lat, x.Lng));
        }

        /// <summary>
        /// Builds a 48-sided polygon around center, with the radius taken as the distance to
        /// boundaryPoint. Points are spaced 2π/48 = 7.5 degrees apart, starting at (center.X +
        /// radius, center.Y) and ending at 352.5 degrees, without repeating the first point.
        /// </summary>
        public void ApproximateCircle(GPoint center, GPoint boundaryPoint)
        {
            var circlePoints = new List<Point>();
            var radius = GeometryHelper.GetDistance2D(center.X, center.Y, boundaryPoint.X, boundaryPoint.Y);
            var nrOfPoints = 48;
            var angularSpacing = (Math.PI * 2) / nrOfPoints;

            for (var i = 0; i < nrOfPoints; i++)
            {
                var angle = angularSpacing * i;
                var x = Math.Cos(angle) * radius + center.X;
                var y = Math.Sin(angle) * radius + center.Y;

                circlePoints.Add(new Point(x, y));
            }

            MapControl.DrawCircle(circlePoints);
        }
    }
}
