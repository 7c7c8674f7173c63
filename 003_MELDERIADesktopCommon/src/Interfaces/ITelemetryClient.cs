/*
 * Telemetry sink for error messages, named events and exceptions; events and exceptions take
 * optional object properties and numeric metrics, while errors take only string properties.
 */
using System;
using System.Collections.Generic;

namespace MELDERIA.Desktop.Common.Interfaces;

public interface ITelemetryClient
{
    void TrackError(string message, IDictionary<string, string> properties = null);

    void TrackEvent(string eventName, IDictionary<string, object> properties = null,
        IDictionary<string, double> metrics = null);

    void TrackException(Exception ex, IDictionary<string, object> properties = null,
        IDictionary<string, double> metrics = null);
}
