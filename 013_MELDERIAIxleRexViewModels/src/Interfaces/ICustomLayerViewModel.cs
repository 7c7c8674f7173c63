using MELDERIA.IxleRex.Core.Interfaces;
using System.Collections.Generic;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Dialog state for creating or editing a custom library symbol or hatching. AttributeGroups is
    /// keyed by group name. IsValid combines IsValid_Name and IsValid_Edit, and an empty
    /// InvalidName_ReasonPhrase means the name is accepted.
    /// </summary>
    public interface ICustomLayerViewModel
    {
        /// <summary>
        /// Closes the dialog.
        /// </summary>
        ICommand CommandClose { get; set; }

        /// <summary>
        /// Saves the input provided and closes the dialog.
        /// </summary>
        ICommand CommandSaveAndClose { get; set; }

        /// <summary>
        /// The custom library object container/wrapper.
        /// </summary>
        ICustomLibraryObject CustomLibraryObject { get; }

        /// <summary>
        /// The name for the custom symbol/hatching.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The value edited for NAVIGAID EC.
        /// </summary>
        string Edit { get; set; }

        /// <summary>
        /// The .DCF file attributes.
        /// </summary>
        IDictionary<string, INlcsAttributesViewModel> AttributeGroups { get; }

        /// <summary>
        /// The title of the dialog.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// True, if all availabile data in the view model is valid.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// True, if the name of the custom object is valid.
        /// </summary>
        bool IsValid_Name { get; }

        /// <summary>
        /// True, if the edit value of the custom object is valid.
        /// </summary>
        bool IsValid_Edit { get; }

        /// <summary>
        /// The layer name on which the selected template object should reside.
        /// </summary>
        string LayerName { get; set; }

        /// <summary>
        /// True, if the editable properties of a drawing should be editable.
        /// </summary>
        bool EnableEditing { get; }

        /// <summary>
        /// Empty if no invalid reason phrase exists, else contains the reason.
        /// </summary>
        string InvalidName_ReasonPhrase { get; }

        /// <summary>
        /// Enables the insert/edit for symbols.
        /// </summary>
        bool EnableForSymbols { get; set; }

        /// <summary>
        /// Enables the insert/edit for hatching.
        /// </summary>
        bool EnableForHatchings { get; set; }
        /// <summary>
        /// Read-only guards telling whether the matching EnableFor toggle may be switched on.
        /// </summary>
        bool CanEnableForSymbols { get; }
        bool CanEnableForHatchings { get; }
    }
}
