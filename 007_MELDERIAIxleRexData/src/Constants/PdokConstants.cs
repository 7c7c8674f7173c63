/*
 * Holds a single area limit of 10 square kilometres, going by its name.
 */
namespace MELDERIA.IxleRex.Data.Constants
{
    public static class PdokConstants
    {
        public const int MaxAreaKm2 = 10;
    }
}
