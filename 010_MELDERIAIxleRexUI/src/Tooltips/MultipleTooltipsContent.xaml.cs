namespace MELDERIA.IxleRex.UI.Tooltips
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for MultipleTooltipsContent.xaml, a container for multiple TooltipContents.  
    /// </summary>
    public partial class MultipleTooltipsContent : IxleRexControl
    {
        /// <summary>
        /// Left empty; the base control calls the initialization override below.
        /// </summary>
        public MultipleTooltipsContent()
        {
        }

        /// <summary>
        /// Loads the XAML layout that holds the individual tooltip contents.
        /// </summary>
        protected override void InitializeControl()
        {
            InitializeComponent();
        }
    }
}
