namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows;
    using ViewModels.Interfaces;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for SettingsWindow.xaml.   
    /// </summary>
    public partial class SettingsWindow : IxleRexWindow<ISettingsViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsWindow"/>
        /// </summary>
        public SettingsWindow(ISettingsViewModel settingsViewModel) : base(settingsViewModel)
        {
        }

        /// <summary>
        /// Override of the base window hook; the settings view model is handed to the base class,
        /// and this loads the XAML for the tabs.
        /// </summary>
        protected override void InitializeWindow()
        {
            this.InitializeComponent();
        }
    }
}
