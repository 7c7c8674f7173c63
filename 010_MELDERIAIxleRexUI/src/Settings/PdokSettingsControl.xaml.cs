namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for PdokSettingsControl.xaml.  
    /// </summary>
    public partial class PdokSettingsControl : IxleRexControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdokSettingsControl"/>
        /// </summary>
        public PdokSettingsControl()
        {
        }

        /// <summary>
        /// Override of the base control's hook; it loads the XAML layout for the Pdok settings tab.
        /// </summary>
        protected override void InitializeControl()
        {
            InitializeComponent();
        }
    }
}
