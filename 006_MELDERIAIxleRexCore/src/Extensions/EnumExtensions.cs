/*
 * Scales a text height: the code divided by ten, times the plot scale. For example, T25 at S100
 * gives 250.
 */
using MELDERIA.IxleRex.Core.Enumerations;

namespace MELDERIA.IxleRex.Core.Extensions
{
    public static class EnumExtensions
    {
        public static double ApplyScale(this TextHeight textHeight, PlotScale scale)
        {
            return (double)((decimal)textHeight / 10 * (int)scale);
        }
    }
}
