namespace Helpers
{
    /// <summary>
    /// The state of the developer console. This build has no console, so both stay false.
    /// </summary>
    public static class SystemConsoleState
    {
        public static bool IsOpen { get; }

        /// <summary>While true, the writes made at shutdown (profile flush) are skipped.</summary>
        public static bool SuppressShutdownWrites { get; }
    }
}
