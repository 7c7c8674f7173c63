namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for NlcsSettingsControl.xaml.  
    /// </summary>
    public partial class NlcsSettingsControl : IxleRexControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NlcsSettingsControl"/>
        /// </summary>
        public NlcsSettingsControl()
        {
        }

        /// <summary>
        /// Override of the base control's hook; it loads the XAML layout for the Nlcs settings tab.
        /// </summary>
        protected override void InitializeControl()
        {
            this.InitializeComponent();
        }
    }
}
