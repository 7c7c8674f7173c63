/*
 * Wraps an Application Insights TelemetryClient that is built from its own configuration. Errors
 * are sent as traces with Error severity. Events and exceptions pass their metrics on unchanged.
 */
using MELDERIA.Desktop.Common.Interfaces;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace MELDERIA.Desktop.Common.Models;

/// <summary>
/// Sends telemetry to Application Insights; property values are sent as their text.
/// </summary>
public class ApplicationInsightsClient : ITelemetryClient
{
    private readonly TelemetryClient _client;

    public ApplicationInsightsClient(string connectionString)
    {
        // CreateDefault returns a new configuration, so the connection string set here applies
        // only to this client.
        var configuration = TelemetryConfiguration.CreateDefault();
        configuration.ConnectionString = connectionString;
        _client = new TelemetryClient(configuration);
    }

    public void TrackError(string message, IDictionary<string, string> properties = null)
    {
        // An error is sent as a trace message rather than as an exception record.
        _client.TrackTrace(message, Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Error, properties);
    }

    public void TrackEvent(string eventName, IDictionary<string, object> properties = null,
        IDictionary<string, double> metrics = null)
    {
        _client.TrackEvent(eventName, ToText(properties), metrics);
    }

    public void TrackException(Exception ex, IDictionary<string, object> properties = null,
        IDictionary<string, double> metrics = null)
    {
        _client.TrackException(ex, ToText(properties), metrics);
    }

    private static IDictionary<string, string> ToText(IDictionary<string, object> properties) =>
        properties?.ToDictionary(p => p.Key, p => p.Value?.ToString());
}
