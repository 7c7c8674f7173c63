/*
 * Picks which kind of background map to use: aerial, infrared or BGT map.
 */
namespace MELDERIA.IxleRex.Interfaces.Enumerations
{
    public enum MapType
    {
        Aerial,
        Infrared,
        BgtMap
    }
}
