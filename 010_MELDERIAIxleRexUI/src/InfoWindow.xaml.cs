/*
 * Shows an IInfoViewModel in a window whose markup is loaded in InitializeWindow. A hyperlink
 * navigation request is passed, together with its event arguments, to the view model's
 * CommandOpenHyperlink.
 */
#region Using Directives
using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;
#endregion

namespace MELDERIA.IxleRex.UI;

public partial class InfoWindow : IxleRexWindow<IInfoViewModel>
{
    #region Constructors

    public InfoWindow(IInfoViewModel viewModel) : base(viewModel)
    {
    }

    #endregion
    #region Methods

    /// <summary>
    /// Initialize the window.
    /// </summary>
    protected override void InitializeWindow()
    {
        InitializeComponent();
    }

    private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
        ((IInfoViewModel)DataContext).CommandOpenHyperlink.Execute(e);
    }

    #endregion
}
