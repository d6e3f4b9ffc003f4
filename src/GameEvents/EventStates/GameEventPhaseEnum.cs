namespace GameEvents.EventStates
{
    /// <summary>
    /// The moment of a state at which a GameEventAction runs.
    /// </summary>
    public enum GameEventPhaseEnum
    {
        OnEnter = 0,
    }
}
