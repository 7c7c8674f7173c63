namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum LineWeight
    {
        /// <summary>
        /// The negative values are the special inherited weights. The rest give the width in
        /// hundredths of a millimetre, so LineWeight025 is 0.25 mm.
        /// </summary>
        ByLayer = -1,
        ByBlock = -2,
        ByLineWeightDefault = -3,
        LineWeight000 = 0, //(1/100mm)
        LineWeight005 = 5, //(1/100mm)
        LineWeight009 = 9, //(1/100mm)
        LineWeight013 = 13, //(1/100mm)
        LineWeight015 = 15, //(1/100mm)
        LineWeight018 = 18, //(1/100mm)
        LineWeight020 = 20, //(1/100mm)
        LineWeight025 = 25, //(1/100mm)
        LineWeight030 = 30, //(1/100mm)
        LineWeight035 = 35, //(1/100mm)
        LineWeight040 = 40, //(1/100mm)
        LineWeight050 = 50, //(1/100mm)
        LineWeight053 = 53, //(1/100mm)
        LineWeight060 = 60, //(1/100mm)
        LineWeight070 = 70, //(1/100mm)
        LineWeight080 = 80, //(1/100mm)
        LineWeight090 = 90, //(1/100mm)
        LineWeight100 = 100, //(1/100mm)
        LineWeight106 = 106, //(1/100mm)
        LineWeight120 = 120, //(1/100mm)
        LineWeight140 = 140, //(1/100mm)
        LineWeight158 = 158, //(1/100mm)
        LineWeight200 = 200, //(1/100mm)
        LineWeight211 = 211 //(1/100mm)
    }
}
