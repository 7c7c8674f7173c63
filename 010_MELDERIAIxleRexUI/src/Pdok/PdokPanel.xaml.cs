/*
 * Panel whose hyperlinks, through Hyperlink_RequestNavigate, open their target's absolute URI with
 * the desktop process handler.
 */
using MELDERIA.IxleRex.UI.BaseComponents;

namespace MELDERIA.IxleRex.UI.Pdok
{
    public partial class PdokPanel
    {
        public PdokPanel()
        {
        }

        protected override void InitializeControl() => InitializeComponent();

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Desktop.Common.Utils.ProcessHandler.StartFromUri(e.Uri.AbsoluteUri);
        }
    }
}
