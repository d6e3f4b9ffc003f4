using DungeonTiles;
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// The board's cells: which tile stands on each, x across Width (east), y across Height (north).
    /// </summary>
    public class DungeonGrid : IShiftableGrid<DungeonTileController>
    {
        private readonly DungeonTileController[,] _tiles;

        public DungeonGrid(int width, int height)
        {
            _tiles = new DungeonTileController[width, height];
        }

        public int Width => _tiles.GetLength(0);
        public int Height => _tiles.GetLength(1);

        public DungeonTileController this[int x, int y]
        {
            get { return _tiles[x, y]; }
            set { _tiles[x, y] = value; }
        }

        public DungeonTileController this[TilePosition position]
        {
            get { return _tiles[position.x, position.y]; }
            set { _tiles[position.x, position.y] = value; }
        }

        public bool IsValid(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height;
        }

        public bool PositionIsValid(TilePosition position)
        {
            return IsValid(position.x, position.y);
        }

        public GameObject GetGameObject(int x, int y)
        {
            DungeonTileController tile = IsValid(x, y) ? _tiles[x, y] : null;
            return tile == null ? null : tile.gameObject;
        }

        /// <summary>
        /// Moves the tile of a cell to another cell (an infinite dungeon shifting its board); the tile keeps its rotation.
        /// </summary>
        public void ChangePosition(int previousX, int previousY, int newX, int newY)
        {
            DungeonTileController tile = _tiles[previousX, previousY];
            _tiles[previousX, previousY] = null;
            _tiles[newX, newY] = tile;
            tile.SetPosition(new TilePosition(newX, newY, tile.Position.Rotation));
        }
    }
}
