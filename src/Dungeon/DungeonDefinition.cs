using System.Collections.Generic;
using Enums;
using Visual.DungeonTileVisual;

namespace Dungeon
{
    /// <summary>
    /// The board to build for one floor: mode, size, tileset and the tiles placed at build (the first one is the
    /// start). A positioning's Position holds the cell in x and z, its Rotation the tile's turn about y.
    /// </summary>
    public class DungeonDefinition
    {
        private readonly List<DungeonTilePositioning> _tilePositionings = new List<DungeonTilePositioning>();

        public GameModeEnum GameMode { get; private set; }
        public int SizeX { get; private set; } = 1;
        public int SizeY { get; private set; } = 1;
        public DungeonTileset Tileset { get; private set; }
        public IReadOnlyList<DungeonTilePositioning> TilePositionings => _tilePositionings;

        public void SetGameMode(GameModeEnum gameMode)
        {
            GameMode = gameMode;
        }

        public void SetSizeX(int sizeX)
        {
            SizeX = sizeX;
        }

        public void SetSizeY(int sizeY)
        {
            SizeY = sizeY;
        }

        public void SetTileset(DungeonTileset tileset)
        {
            Tileset = tileset;
        }

        public void AddTilePositioning(DungeonTilePositioning tilePositioning)
        {
            _tilePositionings.Add(tilePositioning);
        }
    }
}
