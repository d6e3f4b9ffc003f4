namespace GameEvents.EventStates
{
    /// <summary>
    /// How a state chains to its next state: SEQUENTIAL waits for its end, PARALLEL starts the next one with it.
    /// </summary>
    public enum GameEventStateMode
    {
        SEQUENTIAL = 0,
        PARALLEL = 1,
    }
}
