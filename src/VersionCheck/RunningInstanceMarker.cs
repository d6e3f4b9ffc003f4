using System;
using System.Threading;
using UnityEngine;

namespace VersionCheck
{
    /// <summary>
    /// Marks a running game process with a named mutex, so an installer can tell that the game
    /// is still open.
    ///
    /// Creating the mutex is the whole mechanism: the process holds the name while it lives. When
    /// the platform cannot create it, nothing changes and one line is logged.
    /// </summary>
    public static class RunningInstanceMarker
    {
        /// <summary>
        /// Other processes recognise the game by this exact string only. Without a Global\ or
        /// Local\ prefix, the name lives in the current session's namespace.
        /// </summary>
        public const string MutexName = "DungeonPactRunning";

        // Kept for the whole process: nothing disposes it, so the process's exit frees the name.
        private static Mutex _mutex;

        // Before the first scene loads, so the name is held from the start.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Create()
        {
            if (_mutex != null)
            {
                // Already created earlier in this process; the name stays held either way.
                return;
            }

            try
            {
                // initiallyOwned off: the name is the whole point, and owning the handle is not
                // needed to keep it - the process keeps the name while it lives.
                _mutex = new Mutex(false, MutexName);
            }
            catch (Exception exception)
            {
                // A platform without named mutexes leaves the game running unmarked; the one log
                // line is the trail.
                Debug.Log($"VERSION CHECK : could not create the running-instance mutex ({exception.Message})");
            }
        }
    }
}
