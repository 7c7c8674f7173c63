#region Using Directives
using System.Windows;

using MELDERIA.IxleRex.UI.BaseComponents;
using MELDERIA.IxleRex.ViewModels.Interfaces;
#endregion

namespace MELDERIA.IxleRex.UI;

public partial class MessageWindow : IxleRexWindow<IMessageHandlerViewModel>
{
    #region Constants

    /// <summary>
    /// Each option button is given a fixed width.
    /// </summary>
    private const int _widthPerOption = 120;
    private readonly SizeChangedEventHandler _sizeChangedEventHandler;

    #endregion

    #region Constructors

    public MessageWindow(IMessageHandlerViewModel viewModel) : base(viewModel)
    {
        // Subscribe to the necessary events.
        _sizeChangedEventHandler = (s, e) => { UpdateSize(e);};
        // MessageBlock is used after base(viewModel), so the base constructor must have called
        // InitializeWindow by then.
        MessageBlock.SizeChanged += _sizeChangedEventHandler;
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

    private void UpdateSize(SizeChangedEventArgs e)
    {
        // Recalculate the width of the window if the message text width has changed.
        if (e.WidthChanged)
        {
            UpdateWidth();
        }
    }

    private void UpdateWidth()
    {
        // Calculate the total width.
        var optionCount = OptionsControl.Items.Count;
        var margin = 25;

        // The width depends only on the number of options, e.g. 3 options give 3 * 120 + 25 = 385.
        Width = optionCount * _widthPerOption + margin;
    }

    #endregion
}
