/*
 * What a tile connection faces, with FILTERED as the default 0.
 */
namespace Enums
{
    public enum TileConnectionFacingEnum
    {
        FILTERED = 0,
        BOARD_EDGE = 1,
        EXTERNAL_WALL = 2,
        WALL = 3,
        EMPTY = 4,
        DOOR = 5,
        OPENING = 6,
    }
}
