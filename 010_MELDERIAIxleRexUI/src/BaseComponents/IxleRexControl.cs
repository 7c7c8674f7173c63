/*
 * Loads the derived control's XAML via InitializeControl, then updates the language. Derived
 * constructor bodies run after both.
 */
using System.Windows;
using System.Windows.Controls;
using MELDERIA.IxleRex.UI.Extensions;

namespace MELDERIA.IxleRex.UI.BaseComponents
{
    public abstract class IxleRexControl : UserControl
    {
        protected IxleRexControl()
        {
            InitializeControl();
            this.UpdateLanguage();
        }

        protected abstract void InitializeControl();
    }
}
