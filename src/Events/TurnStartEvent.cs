namespace Events
{
    /// <summary>
    /// Raised when a new turn starts, after GameContext.GameTurnNumber has moved on.
    /// </summary>
    public struct TurnStartEvent
    {
    }
}
