/*
 * Converts a colour index into red, green and blue bytes through out parameters.
 */
namespace MELDERIA.IxleRex.AutoCADInterface.Utils
{
    public interface IColorUtils
    {
        void ConvertIndexAci(short indexAci, out byte r, out byte g, out byte b);
    }
}
