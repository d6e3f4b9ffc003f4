namespace Events
{
    /// <summary>
    /// Raised when an exploration of the board has run to its end.
    /// </summary>
    public struct DungeonExplorationEndEvent
    {
    }
}
