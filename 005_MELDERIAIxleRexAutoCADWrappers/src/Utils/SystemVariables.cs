/*
 * Typed accessors for three AutoCAD system variables. Each getter casts the boxed value straight
 * to the property's type, and each setter writes through Application.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace MELDERIA.IxleRex.AutoCADWrappers.Utils
{
    public static class SystemVariables
    {
        public static string HatchPatternName
        {
            get => (string)Application.GetSystemVariable("HPNAME");
            set => Application.SetSystemVariable("HPNAME", value);
        }

        public static double HatchPatternScale
        {
            get => (double)Application.GetSystemVariable("HPSCALE");
            set => Application.SetSystemVariable("HPSCALE", value);
        }

        public static short RolloverTips
        {
            // The cast needs the variable to come back as a short, and any other boxed type throws
            // InvalidCastException.
            get => (short)Application.GetSystemVariable("ROLLOVERTIPS");
            set => Application.SetSystemVariable("ROLLOVERTIPS", value);
        }
    }
}
