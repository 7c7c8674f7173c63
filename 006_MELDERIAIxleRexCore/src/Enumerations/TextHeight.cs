/*
 * Text height codes that ApplyScale divides by ten and then multiplies by a plot scale.
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum TextHeight
    {
        T18 = 18,
        T25 = 25,
        T30 = 30,
        T35 = 35,
        T50 = 50,
        T70 = 70
    }
}
