/*
 * Unknown is 0, so an unset message type reads as Unknown.
 */
namespace MELDERIA.IxleRex.Core.Enumerations
{
    public enum KlicMessageType
    {
        Unknown,
        DiggingMessage,
        OrientationRequest
    }
}
