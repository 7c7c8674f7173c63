using System.Collections.Concurrent;

namespace MELDERIA.IxleRex.Tests.Nlcs;

/// <summary>
/// Runs an action as on the WPF dispatcher: the continuations of the async (void) commands it starts come back to this
/// thread one at a time, and Run returns once all of them have finished (an exception in one is rethrown here).
/// </summary>
internal sealed class UiThread : SynchronizationContext
{
    private readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue = new();
    private int _operations;

    public override void Post(SendOrPostCallback d, object state) => _queue.Add((d, state));

    public override void OperationStarted() => Interlocked.Increment(ref _operations);

    public override void OperationCompleted()
    {
        if (Interlocked.Decrement(ref _operations) == 0) _queue.Add((_ => { }, null));
    }

    public static void Run(Action action)
    {
        var previous = Current;
        var context = new UiThread();
        SetSynchronizationContext(context);
        try
        {
            action();
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (Volatile.Read(ref context._operations) > 0 || context._queue.Count > 0)
            {
                var left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !context._queue.TryTake(out var item, left)) throw new TimeoutException("The command did not finish within 30 seconds.");
                item.Callback(item.State);
            }
        }
        finally
        {
            SetSynchronizationContext(previous);
        }
    }
}
