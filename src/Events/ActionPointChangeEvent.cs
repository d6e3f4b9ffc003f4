namespace Events
{
    /// <summary>
    /// Raised when the player's action points change.
    /// </summary>
    public struct ActionPointChangeEvent
    {
    }
}
