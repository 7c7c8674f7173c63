/*
 * Shared constant defaults; DefaultFont gives the font name "ISO".
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Constants
{
    public static class DefaultValues
    {
        public const string DefaultFont = "ISO";
    }
}
