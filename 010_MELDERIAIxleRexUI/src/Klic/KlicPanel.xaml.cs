/*
 * Code-behind for this panel; it has no logic of its own beyond loading its markup in
 * InitializeControl.
 */
using MELDERIA.IxleRex.UI.BaseComponents;

namespace MELDERIA.IxleRex.UI.Klic
{
    /// <summary>
    /// Interaction logic for KlicPanel.xaml
    /// </summary>
    public partial class KlicPanel : IxleRexControl
    {
        public KlicPanel()
        {
        }

        protected override void InitializeControl()
        {
            this.InitializeComponent();
        }
    }
}
