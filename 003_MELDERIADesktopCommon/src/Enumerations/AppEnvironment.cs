namespace MELDERIA.Desktop.Common.Enumerations;

/// <summary>
/// Deployment target the application runs against.
/// </summary>
public enum AppEnvironment
{
    Live,
    Staging,
    Development
}
