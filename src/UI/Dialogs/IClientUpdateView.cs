namespace UI.Dialogs
{
    /// <summary>
    /// What ClientSelfUpdater tells while it fetches, downloads and verifies an installer.
    /// </summary>
    public interface IClientUpdateView
    {
        /// <summary>
        /// The update has reached this step.
        /// </summary>
        void ShowStep(ClientUpdateStep step);

        /// <summary>
        /// Download progress: a fraction 0..1, or negative when the total size is unknown, and
        /// the bytes received so far.
        /// </summary>
        void ShowProgress(float fraction, long receivedBytes);

        /// <summary>
        /// The update ended on a failure; the view falls back to the download link.
        /// </summary>
        void ShowFailed();
    }
}
