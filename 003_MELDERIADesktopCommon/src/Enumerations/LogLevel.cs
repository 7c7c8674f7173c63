/*
 * Orders logging levels by value, from DoNotLog at 0 to LogDebug at 4.
 */
namespace MELDERIA.Desktop.Common.Enumerations;

public enum LogLevel
{
    DoNotLog,
    LogError,
    LogWarning,
    LogInformation,
    LogDebug,
}
