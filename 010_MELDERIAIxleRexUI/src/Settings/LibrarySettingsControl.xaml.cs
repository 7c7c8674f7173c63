namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for LibrarySettingsControl.xaml.  
    /// </summary>
    public partial class LibrarySettingsControl : IxleRexControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LibrarySettingsControl"/>
        /// </summary>
        public LibrarySettingsControl()
        {
        }

        /// <summary>
        /// Override of the base control's hook; it loads the XAML layout for the library settings
        /// tab.
        /// </summary>
        protected override void InitializeControl()
        {
            this.InitializeComponent();
        }
    }
}
