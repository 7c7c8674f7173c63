/*
 * Wraps one checked drawing object for the report and ties its selection to the open drawing
 * through the document manager.
 */
using MELDERIA.IxleRex.AutoCADInterface.Documents;
using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;
/// <summary>
/// Represents a view model for a check report item in a Checking Settings report,
/// inheriting from <see cref="CheckReportItemViewModel"/> and implementing <see cref="ICheckReportObjectItemViewModel"/>.
/// </summary>
public class CheckReportObjectItemViewModel : CheckReportItemViewModel, ICheckReportObjectItemViewModel
{
    private readonly IDocumentManager _documentManager;
    private readonly ICheckedObjectItem _checkedObjectItem;
    /// <summary>
    /// Copied once from the checked item; Handle turns it into text on every read.
    /// </summary>
    private readonly long _handle;
    private bool _isSelected;

    public CheckReportObjectItemViewModel(IDocumentManager documentManager, ICheckedObjectItem checkedObjectItem)
        : base(checkedObjectItem)
    {
        _documentManager = documentManager;
        _checkedObjectItem = checkedObjectItem;
        _handle = checkedObjectItem.Handle;
    }

    public string Handle => _documentManager.ConvertHandleValueToString(_handle);

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            // The document manager is only called on a real change, so setting the same value
            // again does not select or zoom a second time.
            if (_isSelected != value)
            {
                if (value)
                    _documentManager.SelectAndZoomToEntity(_handle, true);
                else
                    _documentManager.UnselectEntity(_handle);
            }
            // Stored even when unchanged; the guard above only limits the drawing calls.
            _isSelected = value;
        }
    }

    /// <summary>
    /// Items flagged as external cannot be selected.
    /// </summary>
    public bool CanBeSelected => !_checkedObjectItem.IsExternal;

    public bool IsOnCorrectLayer => _checkedObjectItem.IsOnCorrectLayer;
}
