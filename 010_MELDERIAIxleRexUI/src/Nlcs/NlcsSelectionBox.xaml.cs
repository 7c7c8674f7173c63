/*
 * Code-behind for the selection box control; the constructor does nothing, and the markup is
 * loaded in the InitializeControl override.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MELDERIA.IxleRex.UI.BaseComponents;

namespace MELDERIA.IxleRex.UI.Nlcs
{
    /// <summary>
    /// Interaction logic for NlcsSelectionBox.xaml
    /// </summary>
    public partial class NlcsSelectionBox : IxleRexControl 
    {
        public NlcsSelectionBox()
        {
        }

        protected override void InitializeControl()
        {
            this.InitializeComponent();
        }
    }
}
