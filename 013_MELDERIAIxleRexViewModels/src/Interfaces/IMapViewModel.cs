/*
 * Contract for a GMap.NET map panel used to draw a selection area. The contract offers points, a
 * polygon or an approximated circle to add, ClearSelection to clear it and InsertSelection to
 * insert it asynchronously. It also exposes zoom, position, search and the resulting
 * SelectedPolygon as ICoordinate values.
 */
using System.Windows.Input;
using GMap.NET;
using GMap.NET.MapProviders;
using MELDERIA.IxleRex.Interfaces.Models;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
	public interface IMapViewModel
	{
		GMapProvider MapProvider { get; }
		double Zoom { get; set; }
		PointLatLng Position { get; set; }
		IEnumerable<ICoordinate>? SelectedPolygon { get; set; }
		string? SearchTerm { get; set; }
		ICommand CommandSearch { get; set; }

		void AddPoint(PointLatLng pointLatLng);

		/// <summary>
		/// The member name is spelled AddPolyon and callers must use it as written.
		/// </summary>
		void AddPolyon(IEnumerable<PointLatLng> polygonPoints);

		/// <summary>
		/// Takes two GMap.NET GPoint values, not latitude/longitude, and uses the distance between
		/// them for the circle.
		/// </summary>
		void ApproximateCircle(GPoint center, GPoint boundaryPoint);

		void ClearSelection();

    /// <summary>
    /// The only asynchronous member here, so callers should await it.
    /// </summary>
    Task InsertSelection();

    bool HasLocationBeenFound { get; set; }
    /// <summary>
    /// Nullable, so the map control may not be attached yet.
    /// </summary>
    IGMapControl? MapControl { get; set; }
    ICommand CommandZoomIn { get; set; }
    ICommand CommandZoomOut { get; set; }
    ICommand CommandInsert { get; }
    ICommand CommandClear { get; }
    ICommand CommandToggleDrawMode { get; }
  }
}
