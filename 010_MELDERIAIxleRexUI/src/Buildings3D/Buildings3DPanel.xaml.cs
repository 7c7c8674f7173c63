/*
 * Code-behind for the 3D buildings panel; the constructor does nothing, and the markup is loaded
 * in the InitializeControl override.
 */
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.UI.Buildings3D
{
    /// <summary>
    /// Interaction logic for Buildings3DPanel.xaml
    /// </summary>
    
    public partial class Buildings3DPanel : IxleRexControl
    {
        public Buildings3DPanel()
        {
            
        }

        protected override void InitializeControl()
        {
            InitializeComponent();
        }
    }
}
