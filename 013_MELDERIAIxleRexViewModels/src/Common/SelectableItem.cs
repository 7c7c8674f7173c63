using MELDERIA.Desktop.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MELDERIA.IxleRex.ViewModels.Common;

/// <summary>
/// A object that can be selected in the UI.
/// </summary>
public class SelectableItem<T> : NotifyChangeBase
{
    private bool _isSelected;
    /// <summary>
    /// Create a new item
    /// </summary>
    public SelectableItem(T item, bool isSelected)
    {
        // Assigning through the property raises a change notification during construction.
        Item = item;
        IsSelected = isSelected;
    }
    /// <summary>
    /// The item that is being selected.
    /// </summary>
    public T Item { get; set; }
    /// <summary>
    /// Gets or sets whether the item is selected.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        // Notifies on every assignment, even when the value is unchanged.
        set
        {
            _isSelected = value;
            NotifyPropertyChanged(nameof(IsSelected));
        }
    }

    /// <summary>
    /// Sets the IsSelected value of each item in the provided list.
    /// </summary>
    public static void SelectAll(IEnumerable<SelectableItem<T>> items, bool isSelected)
    {
        // Throws when items is null, unlike CreateSelectionList.
        foreach (var item in items)
        {
            item.IsSelected = isSelected;
        }
    }

    /// <summary>
    /// Adds a IsSelected boolean to each item in the provided list.
    /// </summary>
    public static IEnumerable<SelectableItem<T>> CreateSelectionList(IEnumerable<T> items)
    {
        return CreateSelectionList(items, false);
    }

    /// <summary>
    /// Adds a IsSelected boolean to each item in the provided list.
    /// </summary>
    public static IEnumerable<SelectableItem<T>> CreateSelectionList(IEnumerable<T> items, bool isSelectedDefault)
    {
        return CreateSelectionList(items, i => isSelectedDefault);
    }
    /// <summary>
    /// Adds a IsSelected boolean to each item in the provided list.
    /// </summary>
    public static IEnumerable<SelectableItem<T>> CreateSelectionList(IEnumerable<T> items, Func<T, bool> isSelectedSelector)
    {
        if (items != null)
        {
            // Each enumeration of the returned sequence produces fresh wrapper objects, so
            // selection state set on one enumeration is lost on the next.
            return items.Select(i => new SelectableItem<T>(i, isSelectedSelector(i)));
        }

        return Enumerable.Empty<SelectableItem<T>>();
    }
}
