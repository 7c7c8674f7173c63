using MELDERIA.IxleRex.AutoCADInterface.Entities;
using System.Collections.Generic;
using System.Windows.Input;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Contains all logic and data for the custom insert, custom block editor.
    /// </summary>
    public interface IBlockAttributesViewModel
    {
        /// <summary>
        /// Closes the window.
        /// </summary>
        ICommand CommandClose { get; set; }

        /// <summary>
        /// Saves the edited values to the scene and closes the editor.
        /// </summary>
        ICommand CommandSaveAndClose { get; set; }

        /// <summary>
        /// The attributes of the current insert.
        /// </summary>
        IEnumerable<IBlockAttribute> Attributes { get; }

        /// <summary>
        /// True, if the user requests to keep using the same message box options
        /// when a new value is submitted by the user.
        /// </summary>
        bool KeepUsingSameValues { get; set; }

        /// <summary>
        /// Refreshes the current <see cref="IBlockAttribute"/> values being edited.
        /// </summary>
        void RefreshAttributeReferences(IEnumerable<IBlockAttribute> blockAttributes);
    }
}
