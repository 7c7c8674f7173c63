using System.Linq;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public static class StyleHelper
    {
        public static double GetTextHeight(string styleName)
        {
            var result = 1.0;
            if (!string.IsNullOrEmpty(styleName) && styleName.Contains("-T"))
            {
                // "ABC-T25_X" gives 2.5. A name with "-T" but no part starting with "T" gives 0,
                // not 1, and a non-numeric part gives 1.
                result = styleName.Split('-').Where(p => p.StartsWith("T")).Select(p => { double h; return System.Double.TryParse(p.Substring(1).Split('_')[0], out h) ? h / 10.0 : result; }).FirstOrDefault();
            }

            return result;
        }
    }
}
