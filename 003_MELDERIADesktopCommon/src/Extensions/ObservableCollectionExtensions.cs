/*
 * Adds the items one by one, so the collection raises a separate change notification for each
 * item.
 */
using System.Collections.ObjectModel;

namespace MELDERIA.Desktop.Common.Extensions;

public static class ObservableCollectionExtensions
{
    public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
