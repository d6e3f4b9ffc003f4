using DungeonTiles;

namespace Events
{
    /// <summary>
    /// Raised when a dungeon tile is preview moved to another cell.
    /// </summary>
    public struct DungeonTileMovedEvent
    {
        public DungeonTileController DungeonTileController { get; }

        public DungeonTileMovedEvent(DungeonTileController dungeonTileController)
        {
            DungeonTileController = dungeonTileController;
        }
    }
}
