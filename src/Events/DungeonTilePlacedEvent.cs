using DungeonTiles;

namespace Events
{
    /// <summary>
    /// Raised when a dungeon tile is placed on the board.
    /// </summary>
    public struct DungeonTilePlacedEvent
    {
        public DungeonTileController DungeonTileController { get; }

        /// <summary>True while the board is being built (initial tiles), which plays no sound.</summary>
        public bool OnBuild { get; }

        public DungeonTilePlacedEvent(DungeonTileController dungeonTileController, bool onBuild)
        {
            DungeonTileController = dungeonTileController;
            OnBuild = onBuild;
        }
    }
}
