/*
 * Builds the report chapter for checked drawing objects and keeps its five filters in step with
 * the shared CheckerSettings. Create groups the items by Source, adds one expander entry per
 * group, builds the filters from the current settings and passes groups, filters and expanders to
 * the base chapter. Each bool property reads its setting, and its setter writes the setting, flips
 * the matching filter's IsEnabled and calls UpdateFilters. Setters find their filter by nameof of
 * the property, the same name CreateFilters gives it, so the two must stay identical.
 */
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using MELDERIA.IxleRex.ViewModels.Utils;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;
/// <summary>
/// Represents a chapter in a check report specifically for a collection of objects, including properties to filter
/// correct or invalid colors, line types, line weights, and layers.
/// </summary>
public class CheckReportObjectChapter : CheckReportChapter<ICheckReportObjectItemViewModel>, ICheckReportObjectChapter
{
    /// <summary>
    /// Protected, so chapters are built through Create, which supplies the groups, filters and
    /// expanders.
    /// </summary>
    protected CheckReportObjectChapter(
        IDictionary<string, ICheckReportFilter<ICheckReportObjectItemViewModel>> filters,
        IEnumerable<ICheckReportGroup<ICheckReportObjectItemViewModel>> reportGroups,
        IExpanderGroup expanderGroup, CheckerSettings checkerSettings)
        : base("CheckReportObjectChapter", filters, reportGroups, expanderGroup, checkerSettings)
    { }

    public bool ShowCorrectObjects
    {
        // An unset setting counts as true, so correct objects are shown; an unset fault filter
        // counts as off, as CreateFilters starts it.
        get => _checkerSettings.IncludeCorrectObjects.GetValueOrDefault(true);
        set
        {
            _checkerSettings.IncludeCorrectObjects = value;
            // The flag is inverted: showing correct objects turns this filter off, and hiding them
            // turns on the filter built with the !IsValid predicate.
            Filters[nameof(ShowCorrectObjects)].IsEnabled = !value;
            // Runs after both the setting and the filter flag have changed, so the refresh sees
            // the new state.
            UpdateFilters();
        }
    }

    public bool FilterObjects_IncorrectColor
    {
        // An unset value reads as false, the same start value CreateFilters gives this filter.
        get => _checkerSettings.FilterObjects_IncorrectColor.GetValueOrDefault();
        set
        {
            _checkerSettings.FilterObjects_IncorrectColor = value;
            Filters[nameof(FilterObjects_IncorrectColor)].IsEnabled = value;
            UpdateFilters();
        }
    }

    public bool FilterObjects_IncorrectLineType
    {
        get => _checkerSettings.FilterObjects_IncorrectLineType.GetValueOrDefault();
        set
        {
            _checkerSettings.FilterObjects_IncorrectLineType = value;
            Filters[nameof(FilterObjects_IncorrectLineType)].IsEnabled = value;
            UpdateFilters();
        }
    }

    public bool FilterObjects_IncorrectLineWeight
    {
        get => _checkerSettings.FilterObjects_IncorrectLineWeight.GetValueOrDefault();
        set
        {
            _checkerSettings.FilterObjects_IncorrectLineWeight = value;
            Filters[nameof(FilterObjects_IncorrectLineWeight)].IsEnabled = value;
            UpdateFilters();
        }
    }

    public bool FilterObjects_IncorrectLayer
    {
        get => _checkerSettings.FilterObjects_IncorrectLayer.GetValueOrDefault();
        set
        {
            _checkerSettings.FilterObjects_IncorrectLayer = value;
            Filters[nameof(FilterObjects_IncorrectLayer)].IsEnabled = value;
            UpdateFilters();
        }
    }

    public static CheckReportObjectChapter Create(
        IViewModelFactory viewModelFactory,
        IEnumerable<ICheckReportObjectItemViewModel> data,
        CheckerSettings checkerSettings)
    {
        // GroupBy keeps the order in which each Source first appears, and ToList stops the
        // grouping from running a second time in the Select below. For example, sources A, B, A
        // give group A with two items, then group B with one.
        var groupedData = data.GroupBy(x => x.Source).ToList();
        var expanderGroupData = new List<IExpanderGroupItem>();
        var isFirst = true;
        foreach (var header in groupedData)
        {
            // Only the first group gets true; every later group gets false.
            expanderGroupData.Add(new ExpanderGroupItem(isFirst, header.Key));
            isFirst = false;
        }

        // CreateFilters returns an array, so the dictionary and every group share the same filter
        // instances, and a setter's IsEnabled change reaches all groups.
        var filters = CreateFilters(viewModelFactory, checkerSettings);
        var expanderGroup = new ExpanderGroup(expanderGroupData.ToArray());
        // ToDictionary throws on a duplicate Name, so each filter needs a distinct name. Each
        // group gets its matching expander item through expanderGroup[x.Key].
        return new CheckReportObjectChapter(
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

    /// <summary>
    /// Sets each filter's starting IsEnabled from settings. For ShowCorrectObjects the bool? is
    /// negated first: false becomes true, so the filter is on; null stays null, and
    /// GetValueOrDefault turns it into false, so the filter is off.
    /// </summary>
    private static IEnumerable<ICheckReportFilter<ICheckReportObjectItemViewModel>> CreateFilters(
        IViewModelFactory viewModelFactory,
        CheckerSettings checkerSettings)
    {
        return new[]
        {
            viewModelFactory.CreateCheckReportFilter<ICheckReportObjectItemViewModel>(
                nameof(ShowCorrectObjects),
                (!checkerSettings.IncludeCorrectObjects).GetValueOrDefault(),
                x => !x.IsValid
            ),
            viewModelFactory.CreateCheckReportFilter<ICheckReportObjectItemViewModel>(
                nameof(FilterObjects_IncorrectColor),
                checkerSettings.FilterObjects_IncorrectColor.GetValueOrDefault(),
                x => !x.IsValidColor
            ),
            viewModelFactory.CreateCheckReportFilter<ICheckReportObjectItemViewModel>(
                nameof(FilterObjects_IncorrectLineType),
                checkerSettings.FilterObjects_IncorrectLineType.GetValueOrDefault(),
                x => !x.IsValidLineType
            ),
            viewModelFactory.CreateCheckReportFilter<ICheckReportObjectItemViewModel>(
                nameof(FilterObjects_IncorrectLineWeight),
                checkerSettings.FilterObjects_IncorrectLineWeight.GetValueOrDefault(),
                x => !x.IsValidLineWeight
            ),
            viewModelFactory.CreateCheckReportFilter<ICheckReportObjectItemViewModel>(
                nameof(FilterObjects_IncorrectLayer),
                checkerSettings.FilterObjects_IncorrectLayer.GetValueOrDefault(),
                x => !x.IsOnCorrectLayer
            )
        };
    }
}
