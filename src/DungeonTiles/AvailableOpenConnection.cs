/*
 * Groups a room, its tile controller and one side connection into a single record visible only
 * inside the assembly.
 */
using Enums;

namespace DungeonTiles 
{
    internal struct AvailableOpenConnection
    {
        public DungeonTileRoom DungeonTileRoom;
        public DungeonTileController DungeonTileController;
        public DungeonTileSideConnection DungeonTileSideConnection;
    }
}
