namespace UI.Dialogs
{
    /// <summary>
    /// The steps of the in-game update, in the order ClientSelfUpdater reports them to its view.
    /// </summary>
    public enum ClientUpdateStep
    {
        Preparing = 0,
        Downloading,
        Verifying,
        Starting
    }
}
