/*
 * Three aspect values; Top is 0 and so the default.
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum NlcsAspect
    {
        Top,
        Profile,
        Hidden
    }
}
