using System.Windows;
using System.Windows.Controls;

namespace MELDERIA.IxleRex.UI.BaseComponents
{
    public abstract class IxleRexControl : UserControl
    {
        /// <summary>
        /// Each control loads its own XAML component here.
        /// </summary>
        protected abstract void InitializeControl();
    }
}
