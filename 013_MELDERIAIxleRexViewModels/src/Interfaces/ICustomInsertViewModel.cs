using MELDERIA.IxleRex.Core.Enumerations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Dialog state for defining a custom symbol or hatching insert from a template drawing file.
    /// IsValid combines the separate IsValid_ checks, and InvalidName_ReasonPhrase and
    /// InvalidNameLength_ReasonPhrase explain why a name is rejected. Status is nullable so that no
    /// NLCS status may be chosen; CommandClearStatus returns it to null. ShowSymbolPreview and
    /// ShowHatchingPreview pick which preview the view shows.
    /// </summary>
    public interface ICustomInsertViewModel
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
        /// The selected block.
        /// </summary>
        IBlockPreview SelectedBlock { get; set; }

        /// <summary>
        /// The blocks available for selection in the page library.
        /// </summary>
        IEnumerable<IBlockPreview> Blocks { get; }

        /// <summary>
        /// The full path to the file from which to gather the template references.
        /// </summary>
        string LoadedFile { get; }

        /// <summary>
        /// The model preview to visualise the entity to insert.
        /// </summary>
        ImageSource Preview { get; }

        /// <summary>
        /// Set to true to include sub entities of the selected insert in the preview too.
        /// </summary>
        bool ShowBlocksInDrawing { get; set; }

        /// <summary>
        /// Set to true to preview all layouts within the drawing file to include
        /// in the end result of the insert.
        /// </summary>
        bool ShowFullDrawing { get; set; }

        /// <summary>
        /// Prompts the user to open a drawing file to use as a template.
        /// </summary>
        ICommand CommandOpenFile { get; set; }

        /// <summary>
        /// The title of the dialog.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// The layer name on which the selected template object should reside.
        /// </summary>
        string LayerName { get; set; }

        /// <summary>
        /// True, if the editable properties of a drawing should be editable.
        /// </summary>
        bool EnableEditing { get; }

        /// <summary>
        /// True if the path to the file to insert resolves to a valid drawing.
        /// </summary>
        bool IsValid_SelectedFile { get; set; }

        /// <summary>
        /// Checks the validity of the view model.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// The full path to the file to use as a template.
        /// </summary>
        string FullName { get; set; }

        /// <summary>
        /// True, if the insert should be scalable when located in the drawing field.
        /// </summary>
        bool IsScalable { get; set; }

        /// <summary>
        /// True, if the insert is an intersection symbol.
        /// </summary>
        bool IsIntersection { get; set; }

        /// <summary>
        /// True, if the template is in millimeter scale.
        /// </summary>
        bool IsMillimeterTemplate { get; set; }

        /// <summary>
        /// The 'NLCS status' of the object to insert.
        /// </summary>
        NlcsStatus? Status { get; set; }

        /// <summary>
        /// The AutoCAD document statuses from which to choose.
        /// </summary>
        IEnumerable<NlcsStatus> Statuses { get; }

        /// <summary>
        /// Clears the already selected status.
        /// </summary>
        ICommand CommandClearStatus { get; set; }

        /// <summary>
        /// True, if symbol/block preview model is selected.
        /// </summary>
        bool ShowSymbolPreview { get; }

        /// <summary>
        /// Contains the invalid name reason phrase.
        /// </summary>
        string InvalidName_ReasonPhrase { get; }

        /// <summary>
        /// Refreshes the preview image.
        /// </summary>
        ICommand CommandRefreshPreview { get; set; }

        /// <summary>
        /// True, if a hatching is selected for preview.
        /// </summary>
        bool ShowHatchingPreview { get; }

        /// <summary>
        /// Display name for the full name.
        /// </summary>
        string FullNameHeader { get; }

        /// <summary>
        /// Direct reference entered (e.q. 2305011).
        /// </summary>
        string ObjectName { get; set; }

        /// <summary>
        /// The sub objects to use to include in the object.
        /// </summary>
        ObservableCollection<ISubObject> SubObjects { get; set; }

        /// <summary>
        /// Checks the length of the full name is appropriate.
        /// </summary>
        bool IsValid_FullNameLength { get; }

        /// <summary>
        /// Contains the invalid name length reason phrase.
        /// </summary>
        string InvalidNameLength_ReasonPhrase { get; }
    }
}
