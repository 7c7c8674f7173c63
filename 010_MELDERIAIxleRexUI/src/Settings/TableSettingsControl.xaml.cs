namespace MELDERIA.IxleRex.UI.Settings
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for TableSettingsControl.xaml.  
    /// </summary>
    public partial class TableSettingsControl : IxleRexControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableSettingsControl"/>
        /// </summary>
        public TableSettingsControl()
        {
        }

        /// <summary>
        /// Override of the base control's hook; it loads the XAML layout for the table settings
        /// tab.
        /// </summary>
        protected override void InitializeControl()
        {
            this.InitializeComponent();
        }
    }
}
