namespace Events
{
    /// <summary>
    /// Raised once a fresh hand has been drawn or restored.
    /// </summary>
    public struct PlayerCardHandReset
    {
    }
}
