/*
 * Board queries used for connectivity: the tile holding a room or sitting at a cell, a room's open
 * connections on a tile, and whether a cell accepts a tile.
 */
using DungeonTiles;
using Enums;

namespace Dungeon.Connectivity
{
    public interface IDungeonBoardView
    {
        public DungeonTileController GetTileOf(DungeonTileRoom room);
        public DungeonTileController GetTile(GridPosition cell);
        public TileConnectionsEnum GetOpenConnections(DungeonTileRoom room, DungeonTileController tile);
        public bool CellAcceptsTile(GridPosition cell);
    }
}
