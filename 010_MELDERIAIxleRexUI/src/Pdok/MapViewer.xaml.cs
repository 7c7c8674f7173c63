using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Constants;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.UI.Pdok
{
    public partial class MapViewer
    {
        private GMapControlWrapper _wrapper;

        public MapViewer()
        {
            // Left drag pans the map; the wrapper treats a short left press as a click.
            MapView.DragButton = MouseButton.Left;
            // These bounds also limit the wrapper's Zoom setter.
            MapView.MinZoom = GMapInfo.MinZoom;
            MapView.MaxZoom = GMapInfo.MaxZoom;
            MapView.MouseWheelZoomType = GMapInfo.MouseWheelZoomType;
            MapView.CanDragMap = true;

            TextBoxSearch.KeyUp += (s, e) => TextBoxAddress_KeyUp(e);

            DataContextChanged += MapViewer_DataContextChanged;
        }

        public IMapViewModel ViewModel => DataContext as IMapViewModel;

        protected override void InitializeControl() => InitializeComponent();

        private void MapViewer_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new wrapper is made for each view model, and it hooks the map's mouse events
            // again; the one before it lets go of them, so clicks reach the current view model
            // once.
            _wrapper?.Detach();
            if (ViewModel != null)
            {
                _wrapper = new GMapControlWrapper(MapView, ViewModel);
                ViewModel.MapControl = _wrapper;
            }
        }

        private void TextBoxAddress_KeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Start the search -> retrieve coordinates from OSM
                ViewModel.CommandSearch.Execute(null);
            }
            else
            {
                // Any other key clears the not-found state while the user edits the search text.
                ViewModel.HasLocationBeenFound = true;
            }
        }
    }
}
