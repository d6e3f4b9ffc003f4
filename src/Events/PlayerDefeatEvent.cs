namespace Events
{
    /// <summary>
    /// The player's HP reached 0.
    /// </summary>
    public struct PlayerDefeatEvent
    {
    }
}
