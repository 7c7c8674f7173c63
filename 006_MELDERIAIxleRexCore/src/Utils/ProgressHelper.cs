/*
 * Runs work while raising start, update and finish events for a progress display, and turns an
 * unexpected exception into a log entry plus a user message instead of letting it propagate.
 * ForEach reports the total count and current index before each item and stops early when the
 * caller's condition or Cancel asks it to; RunAction signals an indeterminate start around a
 * single action. Cancel sets a flag that nothing clears, so once called, every later ForEach on
 * the same instance stops before its first item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELDERIA.Desktop.Common.Utils;
using MELDERIA.IxleRex.Core.Interfaces;
using MELDERIA.IxleRex.Core.Models;

namespace MELDERIA.IxleRex.Core.Utils
{
    public class ProgressHelper : IProgressHelper
    {
        private bool _isCancellationRequested;
        private readonly IMessageHandler _errorHandler;

        public event OnProgressUpdated ProgressUpdated;
        public event OnProgressStarted ProgressStarted;
        public event Action ProgressFinished;

        public ProgressHelper(IMessageHandler errorHandler)
        {
            _errorHandler = errorHandler;
        }

        public bool IsCancelled => _isCancellationRequested;

        public void ForEach<T>(IEnumerable<T> items, Action<T> action, string actionDescription)
        {
            ForEach(items, action, actionDescription, () => false);
        }

        /// <summary>
        /// Items are enumerated once to count and again to run. Updates report (count, index)
        /// before each item runs, so three items give (3,0), (3,1) and (3,2). An exception from an
        /// item ends the loop, is logged, and shows a message keyed "Progress_" plus the
        /// description.
        /// </summary>
        public void ForEach<T>(IEnumerable<T> items, Action<T> action, string actionDescription, Func<bool> cancelCondition)
        {
            var count = items.Count();
            var index = 0;

            ProgressStarted?.Invoke(false, actionDescription);
            try
            {
                foreach (var item in items)
                {
                    if (!cancelCondition() && !_isCancellationRequested)
                    {
                        ProgressUpdated?.Invoke(count, index);
                        action(item);
                    }
                    else
                    {
                        ProgressFinished?.Invoke();
                        return;
                    }

                    index++;
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An unexpected error occurred while running action {actionDescription}: {{0}}");
                _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), $"Progress_{actionDescription}");
                return;
            }
            finally
            {
                ProgressFinished?.Invoke();
            }        
        }

        public void RunAction(Action action, string actionDescription)
        {
            // Indeterminate, since a single action has no count to report.
            ProgressStarted?.Invoke(true, actionDescription);
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex, $"An unexpected error occurred while running action {actionDescription}: {{0}}");
                _errorHandler.ShowMessage(MessageOption.GenerateOkLogOptions(), $"Progress_{actionDescription}");
            }
            finally
            {
                ProgressFinished?.Invoke();
            }
        }

        public void Cancel()
        {
            _isCancellationRequested = true;
        }

        public delegate void OnProgressStarted(bool isIndeterminate, string actionDescription);

        public delegate void OnProgressUpdated(int total, int current);
    }
}
