using MELDERIA.IxleRex.AutoCADInterface.Entities;
using System;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Requests 3D buildings for a polyline area chosen in the drawing.
    /// </summary>
    public interface IBuildings3DViewModel
    {
        /// <summary>
        /// Raised when the download begins, so the host can react, for example by closing or
        /// detaching the window.
        /// </summary>
        event Action DownloadStarted;

        IMapViewModel MapViewModel { get; }

        /// <summary>
        /// Sends the GeoTiff request to the cloud API.
        /// </summary>
        ICommand CommandSendRequest { get; set; }

        /// <summary>
        /// The area being selected in the scene to refresh the terrain around.
        /// </summary>
        IPolyline SelectedArea { get; set; }

        /// <summary>
        /// True, if the process can be started.
        /// </summary>
        bool CanStart { get; }

        /// <summary>
        /// The formatted size of the selected area in square meters.
        /// </summary>
        string SelectedAreaSize { get; }

        /// <summary>
        /// Set to true to start selection and detach the window before
        /// 'relaunching' it after the selection.
        /// </summary>
        bool IsSelectingArea { get; set; }
    }
}
