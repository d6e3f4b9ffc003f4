namespace Events
{
    /// <summary>
    /// Raised when a dungeon tile is preview moved to another cell.
    /// </summary>
    public struct DungeonTileMovedEvent
    {
    }
}
