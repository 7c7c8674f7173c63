/*
 * Themes window that receives its view model through the base window and loads its XAML layout.
 */
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.UI.Pdok
{
    public partial class ThemesWindow
    {
        public ThemesWindow(IPdokThemesViewModel viewModel) : base(viewModel)
        {
            InitializeComponent();
        }

        protected override void InitializeWindow() => InitializeComponent();
    }
}
