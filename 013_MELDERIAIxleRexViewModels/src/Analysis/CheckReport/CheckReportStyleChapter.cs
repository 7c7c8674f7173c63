/*
 * Builds the report chapter for checked styles in the same way as the object chapter, with a
 * single filter. Create groups the items by their StyleType text and adds one expander entry per
 * group, with only the first one passed true. It builds the filter from the current
 * CheckerSettings and passes groups, filter and expanders to the base chapter. ShowCorrectStyles
 * writes the setting, sets that filter's IsEnabled to the opposite value and refreshes.
 */
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Utils;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;
/// <summary>
/// Represents a class extending <see cref="CheckReportChapter{T}"/> that encapsulates
/// information about checked styles within a check report.
/// </summary>
public class CheckReportStyleChapter : CheckReportChapter<ICheckReportStyleItemViewModel>, ICheckReportStyleChapter
{
    protected CheckReportStyleChapter(
        IDictionary<string, ICheckReportFilter<ICheckReportStyleItemViewModel>> filters,
        IEnumerable<ICheckReportGroup<ICheckReportStyleItemViewModel>> reportGroups,
        IExpanderGroup expanderGroup, CheckerSettings checkerSettings) 
        : base("CheckReportStyleChapter", filters, reportGroups, expanderGroup, checkerSettings)
    { }

    public bool ShowCorrectStyles
    {
        // An unset setting reads as true, so correct styles are shown by default.
        get => _checkerSettings.IncludeCorrectStyles.GetValueOrDefault(true);
        set
        {
            _checkerSettings.IncludeCorrectStyles = value;
            // Inverted on purpose: hiding correct styles turns on the filter built with the
            // !IsValid predicate.
            Filters[nameof(ShowCorrectStyles)].IsEnabled = !value;
            UpdateFilters();
        }
    }

    public static CheckReportStyleChapter Create(
        IViewModelFactory viewModelFactory,
        IEnumerable<ICheckReportStyleItemViewModel> data,
        CheckerSettings checkerSettings)
    {
        // StyleType is the text of the checked style's type enum, so each enum value that occurs
        // gets its own group, in order of first appearance.
        var groupedData = data.GroupBy(x => x.StyleType).ToList();
        var expanderGroupData = new List<IExpanderGroupItem>();
        var isFirst = true;
        foreach (var header in groupedData)
        {
            expanderGroupData.Add(new ExpanderGroupItem(isFirst, header.Key));
            isFirst = false;
        }

        var filters = CreateFilters(viewModelFactory, checkerSettings);
        // The expander group is built before the report groups so that each one can be given its
        // item through expanderGroup[x.Key].
        var expanderGroup = new ExpanderGroup(expanderGroupData.ToArray());
        return new CheckReportStyleChapter(
            filters.ToDictionary(x => x.Name, x => x),
            groupedData.Select(x => viewModelFactory.CreateCheckReportGroup(
                    x.Select(y => y).ToList(),
                    x.Key,
                    40,
                    20,
                    expanderGroup[x.Key],
                    filters))
                .ToList(),
            expanderGroup,
            checkerSettings);
    }

    private static IEnumerable<ICheckReportFilter<ICheckReportStyleItemViewModel>> CreateFilters(
        IViewModelFactory viewModelFactory,
        CheckerSettings checkerSettings)
    {
        // Only one filter is created. Its name must match the nameof lookup in ShowCorrectStyles.
        return new[]
        {
            new CheckReportFilter<ICheckReportStyleItemViewModel>(
                nameof(ShowCorrectStyles),
                (!checkerSettings.IncludeCorrectStyles).GetValueOrDefault(),
                x => !x.IsValid
            )
        };
    }
}
