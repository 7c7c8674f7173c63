using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace MELDERIA.Desktop.Common.Models;

/// <summary>
/// Can be changed from worker threads: its notifications are raised on the UI dispatcher when one
/// exists, and on the calling thread otherwise.
/// </summary>
public class MultiThreadObservableCollection<T> : ObservableCollection<T>
{
    private static bool _noDispatcher;

    public MultiThreadObservableCollection()
    {
    }

    public MultiThreadObservableCollection(IEnumerable<T> collection) : base(collection)
    {
    }

    public int RemoveAll(Predicate<T> match)
    {
        var toRemove = this.Where(x => match(x)).ToList();
        foreach (var item in toRemove)
        {
            Remove(item);
        }
        return toRemove.Count;
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (!RunOnUiThread(() => base.OnCollectionChanged(e))) base.OnCollectionChanged(e);
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        if (!RunOnUiThread(() => base.OnPropertyChanged(e))) base.OnPropertyChanged(e);
    }

    private static bool RunOnUiThread(Action action)
    {
        if (_noDispatcher) return false;
        try
        {
            return InvokeOnDispatcher(action);
        }
        catch (Exception ex) when (ex is FileNotFoundException || ex is TypeLoadException)
        {
            // Without WPF (e.g. a host that has none) there is no dispatcher to marshal to.
            _noDispatcher = true;
            return false;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool InvokeOnDispatcher(Action action)
    {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess()) return false;
        dispatcher.Invoke(action);
        return true;
    }
}
