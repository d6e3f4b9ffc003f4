/*
 * Tile element kinds grouped by hundreds and thousands: connections, external walls, walls,
 * columns and floors, with the grid wall at 100000.
 */
namespace Enums
{
    public enum TileElementEnum
    {
        OPEN_CONNECTION = 100,
        
        EXTERNAL_WALL = 500,
        EXTERNAL_WALL_CORNER = 501,

        WALL_ONE_SQUARE = 1000,
        WALL_TWO_SQUARES = 1001,
        WALL_CORNER_TWO_SIDES = 1002,
        WALL_CORNER_THREE_SIDES = 1003,

        COLUMN = 2000,
        
        FLOOR = 3000,
        FLOOR_CORNER_THREE_SIDES = 3001,
        FLOOR_CORNER_TWO_SIDES = 3002,
        FLOOR_ONE_SIDE = 3003,
        FLOOR_OPPOSITE_SIDES = 3004,

        DUNGEON_GRID_WALL = 100000
    }
}
