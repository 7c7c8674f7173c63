/*
 * Holds one chapter of a check report: a name, a dictionary of named filters and the groups whose
 * items those filters narrow. A derived chapter calls UpdateFilters after a filter changes so that
 * every group filters again, and MaximumContentSpace raises a change notification so a bound view
 * can resize.
 */
using MELDERIA.IxleRex.Core.Settings;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;

public class CheckReportChapter<T> : ViewModelBase, ICheckReportChapter<T>
	where T : ICheckReportItemViewModel
{
	/// <summary>
	/// Shared with derived chapters so they can read the checker options when building filters or
	/// groups.
	/// </summary>
	protected readonly CheckerSettings _checkerSettings;
	private double _maximumContentSpace;
	private readonly IExpanderGroup _expanderGroup;

	public string Name { get; }

	public IDictionary<string, ICheckReportFilter<T>> Filters { get; private set; }

	public IEnumerable<ICheckReportGroup<T>> ReportGroups { get; private set; }

	public double MaximumContentSpace
	{
		get
		{
			return _maximumContentSpace;
		}
		set
		{
			_maximumContentSpace = value;
			NotifyPropertiesChanged(nameof(MaximumContentSpace));
		}
	}

	protected CheckReportChapter(
		string name,
		IDictionary<string, ICheckReportFilter<T>> filters,
		IEnumerable<ICheckReportGroup<T>> reportGroups,
		IExpanderGroup expanderGroup,
		CheckerSettings checkerSettings)
	{
		Name = name;
		Filters = filters;
		ReportGroups = reportGroups;
		_expanderGroup = expanderGroup;
		_checkerSettings = checkerSettings;
	}

	/// <summary>
	/// Each group runs its own enabled filters and resets its paging, so after this call every
	/// group shows its first page of matching items again.
	/// </summary>
	protected void UpdateFilters()
	{ 
		foreach (ICheckReportGroup<T> reportGroup in ReportGroups)
		{
			reportGroup.UpdateFilters();
		}
	}
}
