using MELDERIA.IxleRex.Core;
using MELDERIA.IxleRex.Core.Enumerations;
using MELDERIA.IxleRex.Data.DataModels.GeoData;
using MELDERIA.IxleRex.Interfaces.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Shared editing state for overriding how public map features are drawn; a null color means no
    /// override. ConvertToDataModel turns the current values into a PdokOverride for storage, and
    /// Reset clears every override.
    /// </summary>
    public interface IEditMappingViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The custom mapping id, if any.
        /// </summary>
        int MappingId { get; }

        /// <summary>
        /// Set to true, if the mapping has been changed from the initial state.
        /// </summary>
        bool IsModified { get; set; }

        /// <summary>
        /// The overridden fill color, if any.
        /// </summary>
        IEntityColor FillColorOverride { get; set; }

        /// <summary>
        /// The overridden line color, if any.
        /// </summary>
        IEntityColor LineColorOverride { get; set; }

        /// <summary>
        /// The overridden line type name.
        /// </summary>
        string LineTypeOverride { get; set; }

        /// <summary>
        /// The overridden line weight, if any.
        /// </summary>
        LineWeight LineWeightOverride { get; set; }

        /// <summary>
        /// True, if the overridden line type name is valid.
        /// </summary>
        bool IsLineTypeValid { get; set; }

        /// <summary>
        /// True, if the UI is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Changes the overridden fill color.
        /// </summary>
        ICommand CommandEditFillColor { get; }

        /// <summary>
        /// Changes the overridden line color.
        /// </summary>
        ICommand CommandEditLineColor { get; }

        /// <summary>
        /// Line weights offered for selection as the override.
        /// </summary>
        IEnumerable<LineWeight> LineWeightOptions { get; set; }

        /// <summary>
        /// Converts the current mapping to an overridden model object.
        /// </summary>
        PdokOverride ConvertToDataModel();

        /// <summary>
        /// Resets all the overrides.
        /// </summary>
        void Reset();
    }
}
