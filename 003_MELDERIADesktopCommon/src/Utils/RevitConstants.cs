/*
 * Holds a view name and two room parameter names as string constants.
 */
namespace MELDERIA.Desktop.Common.Utils;

public static class RevitConstants
{
    public const string Room3dViewName = "Rooms";
    public const string RoomFunctionParameterName = "ccRoomFunction";
    public const string RoomNameParameterName = "ccRoomName";
}
