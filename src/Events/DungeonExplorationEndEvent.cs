namespace Events
{
    /// <summary>
    /// Raised when an exploration of the board has run to its end.
    /// </summary>
    public struct DungeonExplorationEndEvent
    {
        /// <summary>Rooms explored by this exploration.</summary>
        public int ExploredRoomCount { get; }

        public DungeonExplorationEndEvent(int exploredRoomCount)
        {
            ExploredRoomCount = exploredRoomCount;
        }
    }
}
