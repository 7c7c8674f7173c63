/*
 * Notifications panel control whose only code-behind step is loading its XAML layout.
 */
using MELDERIA.IxleRex.UI.BaseComponents;

namespace MELDERIA.IxleRex.UI.Notifications
{
    public partial class NotificationsPanel
    {
        public NotificationsPanel()
        {
        }

        protected override void InitializeControl() => InitializeComponent();
    }
}
