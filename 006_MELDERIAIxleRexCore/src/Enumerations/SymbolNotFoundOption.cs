/*
 * Three choices; OpenLog is 0 and so the default value.
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum SymbolNotFoundOption
    {
        OpenLog,
        Help,
        Restart
    }
}
