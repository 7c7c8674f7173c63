using MELDERIA.IxleRex.Interfaces.Models.Nlcs;
using MELDERIA.IxleRex.ViewModels.Interfaces;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;
/// <summary>
/// Represents a view model for a check report item in a Checking Settings report,
/// inheriting from <see cref="CheckReportItemViewModel"/> and implementing <see cref="ICheckReportStyleItemViewModel"/>.
/// </summary>
public class CheckReportStyleItemViewModel : CheckReportItemViewModel, ICheckReportStyleItemViewModel
{
    public CheckReportStyleItemViewModel(ICheckedStyleItem checkedStyleItem)
        : base(checkedStyleItem)
    {
        // Values are copied at construction, so later changes to the checked item are not
        // reflected here.
        IsValidFont = checkedStyleItem.IsValidFont;
        IsValidStyleName = checkedStyleItem.IsValidStyleName;
        TextFont = checkedStyleItem.TextFont;
        // The enum is turned into a string because the chapter groups and labels sections by this
        // value.
        StyleType = checkedStyleItem.StyleType.ToString();
    }

    public bool IsValidFont { get; }
    public bool IsValidStyleName { get; }
    public string TextFont { get; }
    public string StyleType { get; }
}
