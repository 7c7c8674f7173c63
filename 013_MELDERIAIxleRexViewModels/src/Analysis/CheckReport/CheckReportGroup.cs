/*
 * Shows one group of report items a page at a time. All items stay in _content; UpdateFilters
 * rebuilds the filtered list from the enabled filters and puts its first page into VisibileList,
 * and ScrollDown appends the next page to that same collection. GroupSize gives the filtered
 * count, not the full count.
 */
using MELDERIA.Desktop.Common.Extensions;
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;

public class CheckReportGroup<T> : ViewModelBase, ICheckReportGroup<T>
	where T : ICheckReportItemViewModel
{
	private readonly List<T> _content;
	private List<T> _filteredContent;

	/// <summary>
	/// The number of items in each page, used both for the first page and for each ScrollDown step.
	/// </summary>
	private readonly int _pageSize;
	private int _startIndex;

	private ObservableCollection<T> _visibleList;

	public string GroupName { get; }

	public int GroupSize => _filteredContent.Count;

	public IExpanderGroupItem ExpanderGroup { get; }

	public ObservableCollection<T> VisibileList
	{
		get
		{
			return _visibleList;
		}
		set
		{
			_visibleList = value;
			NotifyPropertiesChanged(nameof(VisibileList));
		}
	}

	public IEnumerable<ICheckReportFilter<T>> Filters { get; private set; }

	public CheckReportGroup(List<T> content, string groupName, int pageSize, IExpanderGroupItem expanderGroup, IEnumerable<ICheckReportFilter<T>> filters)
	{
		_content = content;
		_filteredContent = _content;

		GroupName = groupName;
		_pageSize = pageSize;
		ExpanderGroup = expanderGroup;
		Filters = filters;
		UpdateFilters();
	}

	public void ScrollDown()
	{
		// Example with a page size of 50 and 120 filtered items: the first call moves to 50 and
		// adds items 50 to 99, the second moves to 100 and adds the last 20, and a third call does
		// nothing because 100 is not less than 70.
		if (_startIndex < _filteredContent.Count() - _pageSize)
		{
			_startIndex += _pageSize;
			int count = _filteredContent.Count() - _startIndex;
			int length = Math.Min(_pageSize, count);
			List<T> nextChunk = _filteredContent.GetRange(_startIndex, length);

			ObservableCollectionExtensions.AddRange(VisibileList, nextChunk);
		}
	}

	public void UpdateFilters()
	{
		_startIndex = 0;
		ApplyFilters();
		// A new collection replaces the old one, so a bound view gets one property change instead
		// of a change for each item.
		VisibileList = new ObservableCollection<T>(_filteredContent.Take(_pageSize));
	}

	private void ApplyFilters()
	{
		if (Filters == null)
		{
			Filters = new List<ICheckReportFilter<T>>();
		}
		// An item is kept only when every enabled filter accepts it; with no enabled filters All
		// returns true, so every item is kept.
		_filteredContent = _content.Where(x => Filters.Where(f => f.IsEnabled).All(f => f.Condition(x))).ToList();
		NotifyPropertiesChanged(nameof(GroupSize));
	}
}
