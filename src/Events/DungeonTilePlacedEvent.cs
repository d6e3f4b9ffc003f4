namespace Events
{
    /// <summary>
    /// Raised when a dungeon tile is placed on the board.
    /// </summary>
    public struct DungeonTilePlacedEvent
    {
        /// <summary>True while the board is being built (initial tiles), which plays no sound.</summary>
        public bool OnBuild { get; }

        public DungeonTilePlacedEvent(bool onBuild)
        {
            OnBuild = onBuild;
        }
    }
}
