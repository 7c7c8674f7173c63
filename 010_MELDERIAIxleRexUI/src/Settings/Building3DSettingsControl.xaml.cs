namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for Building3DSettingsControl.xaml.  
    /// </summary>
    public partial class Building3DSettingsControl : IxleRexControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Building3DSettingsControl"/> class.
        /// </summary>
        public Building3DSettingsControl()
        {
        }

        /// <summary>
        /// Override of the base control's hook; it loads the XAML layout for the 3D building
        /// settings tab.
        /// </summary>
        protected override void InitializeControl()
        {
            InitializeComponent();
        }
    }
}
