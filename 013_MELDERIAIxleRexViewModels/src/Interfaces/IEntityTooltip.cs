using MELDERIA.IxleRex.Interfaces.Models;
using System.Collections.Generic;
using System.ComponentModel;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Contents of a tooltip card for one drawing entity; it raises PropertyChanged so the view
    /// refreshes when the values change.
    /// </summary>
    public interface IEntityTooltip : INotifyPropertyChanged
    {
        /// <summary>
        /// The entity details to display.
        /// </summary>
        IEnumerable<IElementMetaDataEntry> Details { get; }

        /// <summary>
        /// The current entity color.
        /// </summary>
        IEntityColor EntityColor { get; }

        /// <summary>
        /// The current entity handle.
        /// </summary>
        string EntityHandle { get; }

        /// <summary>
        /// The type of entity display to show.
        /// </summary>
        string EntityType { get; }

        /// <summary>
        /// The entity headers/title to display.
        /// </summary>
        IEnumerable<IElementMetaDataEntry> Headers { get; }

        /// <summary>
        /// The title of the viewmodel.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Footer, Height and HasHeaders drive the card layout; HasHeaders lets the view hide an
        /// empty header section.
        /// </summary>
        string Footer { get; }
        
        int Height { get; }
        
        bool HasHeaders { get; }
    }
}
