namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for GeneralSettingsControl.xaml.  
    /// </summary>
    public partial class GeneralSettingsControl : IxleRexControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeneralSettingsControl"/>
        /// </summary>
        public GeneralSettingsControl()
        {
        }

        /// <summary>
        /// Override of the base control's hook; it loads the XAML layout for the general settings
        /// tab.
        /// </summary>
        protected override void InitializeControl()
        {
            InitializeComponent();
        }
    }
}
