namespace Events
{
    /// <summary>
    /// A card was logged in the engagement, or the log was cleared.
    /// </summary>
    public struct EngagementCardLogChangedEvent
    {
    }
}
