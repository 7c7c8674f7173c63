/*
 * Runs one action or a per-item loop under a description and declares started, updated and
 * finished events. Cancel and IsCancelled expose cancellation, and one ForEach overload also takes
 * a caller-given cancel condition.
 */
using MELDERIA.IxleRex.Core.Utils;
using System;
using System.Collections.Generic;

namespace MELDERIA.IxleRex.Core.Interfaces
{
    public interface IProgressHelper
    {
        bool IsCancelled { get; }

        event ProgressHelper.OnProgressUpdated ProgressUpdated;

        event ProgressHelper.OnProgressStarted ProgressStarted;

        event Action ProgressFinished;

        void Cancel();

        void ForEach<T>(IEnumerable<T> items, Action<T> action, string actionDescription);

        void ForEach<T>(IEnumerable<T> items, Action<T> action, string actionDescription, Func<bool> cancelCondition);

        void RunAction(Action action, string actionDescription);
    }
}
