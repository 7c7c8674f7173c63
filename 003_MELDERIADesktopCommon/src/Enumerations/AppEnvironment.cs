/*
 * Names three environments, Production, Staging and Development, valued 0 to 2.
 */
namespace MELDERIA.Desktop.Common.Enumerations;

public enum AppEnvironment
{
    Production,
    Staging,
    Development
}
