/*
 * What a room side faces: nothing, a free cell or a link; NOTHING is 0.
 */
namespace Enums
{
    public enum RoomSideFacingEnum
    {
        NOTHING = 0,
        FREE_CELL = 1,
        LINKED = 2,
    }
}
