/*
 * Lets WPF bind to delegates. CanExecute asks the optional predicate, and Execute first reports
 * the run to the telemetry client shared by all commands, then calls the action.
 */
using System.Windows.Input;
using MELDERIA.Desktop.Common.Interfaces;

namespace MELDERIA.Desktop.Common.Models;

/// <summary>
/// Executed commands that carry an action name are reported to the telemetry client, with each
/// telemetry parameter evaluated against the command parameter.
/// </summary>
public class RelayCommand : ICommand
{
    /// <summary>
    /// Shared by every command; until InitializeTelemetry runs, nothing is tracked.
    /// </summary>
    private static ITelemetryClient _telemetryClient;
    private readonly Action<object> _execute;
    private readonly Predicate<object> _canExecute;
    private readonly string _actionName;
    private readonly IDictionary<string, Func<object, object>> _telemetryParams;

    public RelayCommand(Action<object> execute, Predicate<object> canExecute = null, string actionName = null,
        IDictionary<string, Func<object, object>> telemetryParams = null, object owner = null, bool isStartCommand = false)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
        _actionName = actionName;
        _telemetryParams = telemetryParams;
    }

    public event EventHandler CanExecuteChanged
    {
        // WPF re-queries CanExecute on its RequerySuggested events, so the state is refreshed
        // without explicit raising.
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public static void InitializeTelemetry(ITelemetryClient telemetryClient)
    {
        _telemetryClient = telemetryClient;
    }

    public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

    public void Execute(object parameter)
    {
        // Tracking runs before the action, so the event is sent even when the action then throws.
        TrackExecution(parameter);
        _execute(parameter);
    }

    private void TrackExecution(object parameter)
    {
        // Commands without an action name are not reported.
        if (_telemetryClient == null || string.IsNullOrEmpty(_actionName)) return;
        try
        {
            // Each telemetry function gets the command parameter. If one throws, the error is
            // logged and the command still runs.
            var properties = _telemetryParams?.ToDictionary(p => p.Key, p => p.Value(parameter));
            _telemetryClient.TrackEvent(_actionName, properties);
        }
        catch (Exception ex)
        {
            Utils.Logger.LogException(ex, "Telemetry for a command could not be sent: {0}");
        }
    }
}
