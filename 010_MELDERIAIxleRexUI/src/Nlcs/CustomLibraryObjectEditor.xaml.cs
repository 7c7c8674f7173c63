/*
 * Window for editing custom library objects, built on a layer view model handed to the base
 * window.
 */
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.UI.Nlcs
{
    public partial class CustomLibraryObjectEditor
    {
        public CustomLibraryObjectEditor(ICustomLayerViewModel viewModel) : base(viewModel)
        {
        }

        protected override void InitializeWindow() => InitializeComponent();
    }
}
