namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for KlicSettingsControl.xaml.  
    /// </summary>
    public partial class KlicSettingsControl : IxleRexControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KlicSettingsControl"/>
        /// </summary>
        public KlicSettingsControl()
        {
        }

        /// <summary>
        /// Override of the base control's hook; it loads the XAML layout for the Klic settings tab.
        /// </summary>
        protected override void InitializeControl()
        {
            InitializeComponent();
        }
    }
}
