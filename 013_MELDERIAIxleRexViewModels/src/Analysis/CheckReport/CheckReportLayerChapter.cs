/*
 * Builds and drives the layer chapter of the check report. Create groups layer items by their
 * Source and makes one expander entry and one report group per source. It hands every group the
 * same five filter objects, which the chapter also keeps by name. Each toggle property writes its
 * flag into the shared CheckerSettings, sets the matching filter's IsEnabled and then calls
 * UpdateFilters, so the settings and the filters change together. Unset (null) settings default to
 * showing correct layers and to every incorrect-property filter being off.
 */
namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport
{
    using System.Collections.Generic;
    using System.Linq;
    using MELDERIA.IxleRex.Core.Settings;
    using MELDERIA.IxleRex.Interfaces.Models;
    using MELDERIA.IxleRex.ViewModels.Interfaces;
    using MELDERIA.IxleRex.ViewModels.Utils;

    /// <summary>
    /// Report Chapter for Check-Report.
    /// </summary>
    public class CheckReportLayerChapter : CheckReportChapter<ICheckReportLayerItemViewModel>, ICheckReportLayerChapter
    {
        /// <summary>
        /// Protected, so instances come from Create, which builds the filters, groups and expander
        /// group passed on here.
        /// </summary>
        protected CheckReportLayerChapter(IDictionary<string, ICheckReportFilter<ICheckReportLayerItemViewModel>> filters, IEnumerable<ICheckReportGroup<ICheckReportLayerItemViewModel>> reportGroups, IExpanderGroup expanderGroup, CheckerSettings checkerSettings) : base("CheckReportLayerChapter", filters, reportGroups, expanderGroup, checkerSettings)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show correct layers in the report.
        /// </summary>
        public bool ShowCorrectLayers
        {
            // Null counts as true, the same default CreateFilters uses for this filter's initial
            // state.
            get => _checkerSettings.IncludeCorrectLayers ?? true;

            set
            {
                _checkerSettings.IncludeCorrectLayers = value;
                // Inverted: the filter matching invalid or non-NLCS layers is enabled only when
                // correct layers are hidden. For example, a value of false sets IsEnabled to true.
                Filters["ShowCorrectLayers"].IsEnabled = !value;
                // Called after both the setting and the filter flag are written, so the update
                // sees the new state. The other setters follow the same order.
                UpdateFilters();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the layers with incorrect color are filtered.
        /// </summary>
        public bool FilterLayers_IncorrectColor
        {
            get => _checkerSettings.FilterLayers_IncorrectColor ?? false;

            set
            {
                _checkerSettings.FilterLayers_IncorrectColor = value;
                // Unlike ShowCorrectLayers, this filter's enabled state follows the flag directly.
                Filters["FilterLayers_IncorrectColor"].IsEnabled = value;
                UpdateFilters();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the layers with incorrect line type are filtered.
        /// </summary>
        public bool FilterLayers_IncorrectLineType
        {
            get => _checkerSettings.FilterLayers_IncorrectLineType ?? false;

            set
            {
                _checkerSettings.FilterLayers_IncorrectLineType = value;
                Filters["FilterLayers_IncorrectLineType"].IsEnabled = value;
                UpdateFilters();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the layers with incorrect line type weight are filtered.
        /// </summary>
        public bool FilterLayers_IncorrectLineWeight
        {
            get => _checkerSettings.FilterLayers_IncorrectLineWeight ?? false;

            set
            {
                _checkerSettings.FilterLayers_IncorrectLineWeight = value;
                Filters["FilterLayers_IncorrectLineWeight"].IsEnabled = value;
                UpdateFilters();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the layers with incorrect layer name are filtered.
        /// </summary>
        public bool FilterLayers_IncorrectLayerName
        {
            get => _checkerSettings.FilterLayers_IncorrectLayerName ?? false;

            set
            {
                _checkerSettings.FilterLayers_IncorrectLayerName = value;
                Filters["FilterLayers_IncorrectLayerName"].IsEnabled = value;
                UpdateFilters();
            }
        }

        public static CheckReportLayerChapter Create(IViewModelFactory viewModelFactory, IEnumerable<ICheckReportLayerItemViewModel> data, CheckerSettings checkerSettings)
        {
            // GroupBy keeps the order in which each Source first appears in data, and that order
            // sets the order of expander entries and report groups.
            var groupedData = data
                .GroupBy(x => x.Source)
                .ToList();

            IList<IExpanderGroupItem> groups = new List<IExpanderGroupItem>();
            bool isFirst = true;

            foreach (var group in groupedData)
            {
                // Only the first source group gets true as the first argument; for example,
                // sources A, B, C give true, false, false.
                groups.Add(new ExpanderGroupItem(isFirst, group.Key));
                isFirst = false;
            }

            var filters = CreateFilters(viewModelFactory, checkerSettings);
            var expanderGroup = new ExpanderGroup(groups.ToArray());

            // filters is an array, so the dictionary and every report group refer to the same
            // filter objects, and a toggle made through Filters reaches all groups. Each group is
            // linked to its expander entry by the source key.
            return new CheckReportLayerChapter(filters.ToDictionary(x => x.Name, x => x), groupedData.Select(x => viewModelFactory.CreateCheckReportGroup(x.Select(y => y).ToList(), x.Key, 40, 20, expanderGroup[x.Key], filters)).ToList(), expanderGroup, checkerSettings);
        }

        private static IEnumerable<ICheckReportFilter<ICheckReportLayerItemViewModel>> CreateFilters(IViewModelFactory viewModelFactory, CheckerSettings checkerSettings)
        {
            // Initial enabled states use the same null defaults as the getters. ToDictionary
            // throws on duplicate names, and the setters look filters up by these exact names.
            return new[]
            {
                viewModelFactory.CreateCheckReportFilter<ICheckReportLayerItemViewModel>("ShowCorrectLayers", !(checkerSettings.IncludeCorrectLayers ?? true), x => !x.IsValid || !x.IsNlcsStandard),
                viewModelFactory.CreateCheckReportFilter<ICheckReportLayerItemViewModel>("FilterLayers_IncorrectColor", checkerSettings.FilterLayers_IncorrectColor ?? false, x => !x.IsValidColor),
                viewModelFactory.CreateCheckReportFilter<ICheckReportLayerItemViewModel>("FilterLayers_IncorrectLineType", checkerSettings.FilterLayers_IncorrectLineType ?? false, x => !x.IsValidLineType),
                viewModelFactory.CreateCheckReportFilter<ICheckReportLayerItemViewModel>("FilterLayers_IncorrectLineWeight", checkerSettings.FilterLayers_IncorrectLineWeight ?? false, x => !x.IsValidLineWeight),
                viewModelFactory.CreateCheckReportFilter<ICheckReportLayerItemViewModel>("FilterLayers_IncorrectLayerName", checkerSettings.FilterLayers_IncorrectLayerName ?? false, x => !x.IsValidLayerName),
            };
        }
    }
}
