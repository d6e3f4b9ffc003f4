namespace Events
{
    /// <summary>The string table of the scene is loaded.</summary>
    public struct LocalizationLoadedEvent
    {
    }
}
