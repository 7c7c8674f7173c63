using System.Windows;
using MELDERIA.IxleRex.UI.Extensions;

namespace MELDERIA.IxleRex.UI.BaseComponents
{
    public abstract class IxleRexWindow<T> : Window
    {
        /// <summary>
        /// The view model becomes the DataContext before the XAML loads, so the derived
        /// constructors can use the named elements. Closing on the view model's request is wired
        /// by the DialogManager, which opens every window.
        /// </summary>
        protected IxleRexWindow(T viewModel)
        {
            DataContext = viewModel;
            InitializeWindow();
            this.UpdateLanguage();
        }

        /// <summary>
        /// Each window loads its own XAML component here.
        /// </summary>
        protected abstract void InitializeWindow();
    }
}
