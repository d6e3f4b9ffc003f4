namespace Events
{
    /// <summary>
    /// Raised when a dungeon tile is preview rotated.
    /// </summary>
    public struct DungeonTileRotationEvent
    {
    }
}
