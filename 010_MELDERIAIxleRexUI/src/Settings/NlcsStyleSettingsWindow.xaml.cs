namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using BaseComponents;
    using ViewModels.Interfaces;

    /// <summary>
    /// Interaction logic for NlcsStyleSettingsWindow.  
    /// </summary>
    public partial class NlcsStyleSettingsWindow : IxleRexWindow<IStyleSettingsViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NlcsStyleSettingsWindow"/>
        /// </summary>
        public NlcsStyleSettingsWindow(IStyleSettingsViewModel viewModel) : base(viewModel)
        {
        }

        /// <summary>
        /// Override of the base window hook; the style settings view model goes to the base
        /// constructor, and this only loads the XAML markup.
        /// </summary>
        protected override void InitializeWindow()
        {
            this.InitializeComponent();
        }
    }
}
