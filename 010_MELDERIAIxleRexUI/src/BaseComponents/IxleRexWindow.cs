using System.Windows;

namespace MELDERIA.IxleRex.UI.BaseComponents
{
    public abstract class IxleRexWindow<T> : Window
    {
        /// <summary>
        /// Each window loads its own XAML component here.
        /// </summary>
        protected abstract void InitializeWindow();
    }
}
