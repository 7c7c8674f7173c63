/*
 * Pairs a display name and an on/off switch with a predicate over report items; a group tests the
 * predicate only while IsEnabled is true.
 */
using MELDERIA.IxleRex.ViewModels.Interfaces;
using System;

namespace MELDERIA.IxleRex.ViewModels.Analysis.CheckReport;

public class CheckReportFilter<T> : ViewModelBase, ICheckReportFilter<T>
	where T : ICheckReportItemViewModel
{
	public string Name { get; }

	public bool IsEnabled { get; set; }

	public Func<T, bool> Condition { get; }

	public CheckReportFilter(string name, bool isEnabled, Func<T, bool> condition)
	{
		Name = name;
		IsEnabled = isEnabled;
		Condition = condition;
	}
}
