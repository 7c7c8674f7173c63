/*
 * Code-behind for this panel; the constructor is empty, and the markup is loaded in the
 * InitializeControl override.
 */
using MELDERIA.IxleRex.UI.BaseComponents;

namespace MELDERIA.IxleRex.UI.Nlcs
{
    /// <summary>
    /// Interaction logic for NlcsPanel.xaml
    /// </summary>
    public partial class NlcsPanel : IxleRexControl 
    {
        public NlcsPanel()
        {
        }

        protected override void InitializeControl()
        {
            this.InitializeComponent();
        }
    }
}
