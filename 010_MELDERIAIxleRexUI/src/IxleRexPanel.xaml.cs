using MELDERIA.IxleRex.UI.BaseComponents;

#region Using Directives
#endregion

namespace MELDERIA.IxleRex.UI;

/// <summary>
/// Interaction logic for IxleRexPanel.xaml
/// </summary>
public partial class IxleRexPanel : IxleRexControl
{
    #region Constructors

    public IxleRexPanel()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Finishes the initialization of the panel after setting the viewmodel.
    /// </summary>
    protected override void InitializeControl()
    {
        // Called by the base class after the view model is set, rather than from the constructor.
        InitializeComponent();
    }

    #endregion
}
