using MELDERIA.IxleRex.UI.BaseComponents;

#region Using Directives
#endregion

namespace MELDERIA.IxleRex.UI;

/// <summary>
/// Interaction logic for IxleRexPanelLayerOver.xaml
/// </summary>
public partial class IxleRexPanelLayerOver : IxleRexControl
{
    #region Constructors

    public IxleRexPanelLayerOver() 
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
