using System.Collections.Generic;
using DungeonTiles;
using Enums;
using Helpers;

namespace Dungeon.Connectivity
{
    /// <summary>
    /// What lies beyond a side slot of a cell: the board edge or a wall (NOTHING), an empty cell (FREE_CELL), or the
    /// rooms of the next tile whose facing slot is open too (LINKED).
    /// </summary>
    public static class DungeonRoomLinks
    {
        /// <summary>
        /// sideAbsolute is one slot in board directions. rotation is the rotation the tile in the next cell is read
        /// under when the view holds it off its own place (a preview); a placed tile is read under its own.
        /// </summary>
        public static RoomSideFacingEnum CollectBeyondSide(IDungeonBoardView view, GridPosition cell, TileConnectionsEnum sideAbsolute,
            TileRotationEnum rotation, List<DungeonTileRoom> across, out GridPosition neighbour)
        {
            int sideIndex = ConnectionHelper.SideIndex(sideAbsolute);
            neighbour = sideIndex < 0 ? cell : cell.Step(sideIndex);
            if (sideIndex < 0)
            {
                return RoomSideFacingEnum.NOTHING;
            }

            DungeonTileController tile = view.GetTile(neighbour);
            if (tile == null)
            {
                return view.CellAcceptsTile(neighbour) ? RoomSideFacingEnum.FREE_CELL : RoomSideFacingEnum.NOTHING;
            }

            TileConnectionsEnum facing = ConnectionHelper.Opposite(sideAbsolute);
            bool placedHere = tile.Position.x == neighbour.x && tile.Position.y == neighbour.y;
            bool linked = false;
            foreach (DungeonTileRoom room in tile.GetRoomArray())
            {
                TileConnectionsEnum open = placedHere
                    ? view.GetOpenConnections(room, tile)
                    : ConnectionHelper.FromRelativeToAbsolute(room.SideSlots & tile.OpenConnections, rotation);
                if ((open & facing) != 0)
                {
                    across.Add(room);
                    linked = true;
                }
            }
            return linked ? RoomSideFacingEnum.LINKED : RoomSideFacingEnum.NOTHING;
        }
    }
}
