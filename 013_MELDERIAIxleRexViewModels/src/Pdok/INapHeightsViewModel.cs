/*
 * Exposes the state behind a start command: whether points or an area are selected, the chosen
 * polyline, and unsigned X and Y spacing.
 */
using System.Windows.Input;
using MELDERIA.IxleRex.AutoCADInterface.Entities;

namespace MELDERIA.IxleRex.ViewModels.Pdok
{
    public interface INapHeightsViewModel
    {
        ICommand CommandStart { get; set; }

        IPolyline SelectedArea { get; set; }

        bool SelectPoints { get; set; }

        bool SelectArea { get; set; }

        /// <summary>
        /// Unsigned, so neither spacing can be negative.
        /// </summary>
        uint DeltaX { get; set; }
        uint DeltaY { get; set; }

        bool IsAreaSelected { get; }
    }
}
