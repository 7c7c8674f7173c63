using MELDERIA.IxleRex.UI.BaseComponents;

namespace MELDERIA.IxleRex.UI.Pdok
{
    public partial class PdokPanel
    {
        /// <summary>
        /// Content is built by the base class through InitializeControl.
        /// </summary>
        public PdokPanel()
        {
        }

        protected override void InitializeControl() => InitializeComponent();
    }
}
