using DungeonTiles;

namespace Events
{
    /// <summary>
    /// Raised when a dungeon tile is preview rotated.
    /// </summary>
    public struct DungeonTileRotationEvent
    {
        public DungeonTileController DungeonTileController { get; }

        public DungeonTileRotationEvent(DungeonTileController dungeonTileController)
        {
            DungeonTileController = dungeonTileController;
        }
    }
}
