using DungeonTiles;
using Enums;
using Helpers;

namespace Dungeon.Connectivity
{
    /// <summary>
    /// The board as it stands: the tiles on the grid and the open side slots of their rooms, in board directions.
    /// </summary>
    public class PlacedBoardView : IDungeonBoardView
    {
        private readonly DungeonGrid _grid;

        public PlacedBoardView(DungeonGrid grid)
        {
            _grid = grid;
        }

        public DungeonTileController GetTileOf(DungeonTileRoom room)
        {
            return IsPlaced(room.DungeonTileController) ? room.DungeonTileController : null;
        }

        public DungeonTileController GetTile(GridPosition cell)
        {
            return _grid.IsValid(cell.x, cell.y) ? _grid[cell.x, cell.y] : null;
        }

        /// <summary>
        /// The room's open side slots turned to the board's directions.
        /// </summary>
        public TileConnectionsEnum GetOpenConnections(DungeonTileRoom room, DungeonTileController tile)
        {
            return ConnectionHelper.FromRelativeToAbsolute(room.SideSlots & tile.OpenConnections, tile.Position.Rotation);
        }

        public bool CellAcceptsTile(GridPosition cell)
        {
            return _grid.IsValid(cell.x, cell.y) && _grid[cell.x, cell.y] == null;
        }

        private bool IsPlaced(DungeonTileController tile)
        {
            return _grid.PositionIsValid(tile.Position) && _grid[tile.Position] == tile;
        }
    }
}
