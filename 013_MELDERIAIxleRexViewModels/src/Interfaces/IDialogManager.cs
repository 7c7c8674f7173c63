using MELDERIA.IxleRex.Core;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Threading.Tasks;

namespace MELDERIA.IxleRex.ViewModels.Interfaces
{
    /// <summary>
    /// Describes a window service to use when dealing with dialog boxes.
    /// </summary>
    public interface IDialogManager
    {
        /// <summary>
        /// Displays the pdok selection dialog.
        /// </summary>
        bool? OpenDialog_ChoosePdokThemes(IPdokThemesViewModel viewModel);

        /// <summary>
        /// Displays the dialog to open/save the nlcs symbols/hatches.
        /// </summary>
        bool? OpenDialog_NlcsBrowser(INlcsBrowserViewModel viewModel);

        /// <summary>
        /// Displays the dialog to store NLCS style settings.
        /// </summary>
        bool? OpenDialog_NlcsStyleSettings(IStyleSettingsViewModel viewModel);

        /// <summary>
        /// Displays the modal NLCS details report.
        /// </summary>
        void OpenModal_NlcsReportDetails(ICheckReportDetailsViewModel viewModel);

        /// <summary>
        /// Opens the settings window.
        /// </summary>
        bool? OpenDialog_Settings(ISettingsViewModel viewModel);

        /// <summary>
        /// Prompts the user to select a folder to import/export symbol/hatching from/to.
        /// </summary>
        /// <param name="title">Title of the dialog box.</param>
        /// <param name="initialDirectory">The initial directory when the dialog opens.</param>
        /// <param name="filter">
        /// A filter to use when looking for allowed data.
        /// Example: "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*".
        /// </param>
        string OpenFileBrowser(string title, string initialDirectory, string filter);

        /// <summary>
        /// Shows a progress UI with an (Cancel) outAction button and handling the progress given
        /// in the passed-in action.
        /// </summary>
        void ShowProgress(
            Action<IProgressHelper> action);

        /// <summary>
        /// Runs the action in a task and shows a progress UI. It will block the user for interaction.
        /// </summary>
        void ShowProgressAsync(Func<IProgressHelper, Task> func);

        /// <summary>
        /// Prompts the user to open/create a file in the (title input).
        /// </summary>
        /// <param name="title">Title of the dialog box.</param>
        /// <param name="initialDirectory">The initial directory when the dialog opens.</param>
        /// <param name="filter">
        /// A filter to use when looking for allowed data.
        /// Example: "PDF files (*.pdf)|*.pdf|All files (*.*)|*.*".
        /// </param>
        /// <param name="defaultFileName">Default file name to use in when opening the dialog.</param>
        string OpenSaveFileDialog(
            string title,
            string initialDirectory,
            string filter,
            string defaultFileName);

        /// <summary>
        /// Shows the message window.
        /// </summary>
        void ShowMessageWindow(IMessageHandlerViewModel viewModel);

        /// <summary>
        /// Opens the (edit/save new) dialog for (symbol/hatching) insert.
        /// </summary>
        bool? OpenDialog_EditCustomLibraryObject(ICustomLayerViewModel viewModel);

        /// <summary>
        /// Opens the (edit/save new) dialog for complex (symbol/hatching) insert from PDOK.
        /// </summary>
        bool? OpenDialog_EditCustomInsert(ICustomInsertViewModel viewModel);

        /// <summary>
        /// Edits block attributes.
        /// </summary>
        bool? OpenDialog_AttributesEditor(IBlockAttributesViewModel viewModel);

        /// <summary>
        /// Opens the software updates dialog.
        /// </summary>
        void OpenDialog_SoftwareUpdates(ISoftwareUpdatesViewModel viewModel, bool isResourceUpdate);

        /// <summary>
        /// Shows the information window.
        /// </summary>
        bool? OpenDialog_InfoWindow(IInfoViewModel infoViewModel);

        /// <summary>
        /// Displays a prompt with options to reset or keep physical overrides.
        /// </summary>
        void OpenDialog_BgtResetPrompt(IBgtResetOverridesPromptViewModel viewModel);
    }
}
