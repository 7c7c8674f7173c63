/*
 * Code-behind for the tools panel control; its only work is loading its XAML layout when
 * InitializeControl runs.
 */
namespace MELDERIA.IxleRex.UI.Tools
{
    using System.Windows.Controls;
    using BaseComponents;

    /// <summary>
    /// Interaction logic for ToolsPanel.xaml.
    /// </summary>
    public partial class ToolsPanel : IxleRexControl
    {
        public ToolsPanel()
        {
        }

        protected override void InitializeControl()
        {
            InitializeComponent();
        }
    }
}
