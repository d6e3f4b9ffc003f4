namespace Events
{
    /// <summary>
    /// The run has ended.
    /// </summary>
    public struct GameEndEvent
    {
    }
}
