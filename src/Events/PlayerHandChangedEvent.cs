namespace Events
{
    /// <summary>
    /// Raised when a card joins or leaves the player hand.
    /// </summary>
    public struct PlayerHandChangedEvent
    {
    }
}
