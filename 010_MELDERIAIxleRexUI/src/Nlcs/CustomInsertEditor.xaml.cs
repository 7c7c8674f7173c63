/*
 * Editor window for custom inserts that, once closed, clears a hatching view model's temporary
 * folders.
 */
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Nlcs;

namespace MELDERIA.IxleRex.UI.Nlcs
{
    public partial class CustomInsertEditor
    {
        public CustomInsertEditor(ICustomInsertViewModel viewModel) : base(viewModel)
        {
            Closed += ClearTemporaryFiles;
        }

        protected override void InitializeWindow() => InitializeComponent();

        /// <summary>
        /// Runs on Closed; a DataContext of any other type, including null, is left alone and
        /// nothing is cleared.
        /// </summary>
        private void ClearTemporaryFiles(object sender, System.EventArgs e)
        {
            if (DataContext as CustomHatchingViewModel is { } viewModel)
            {
                viewModel.ClearTemporaryFolders();
            }
        }
    }
}
