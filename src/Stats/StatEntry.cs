using System;

namespace Stats
{
    /// <summary>
    /// One stat and its value, as set in the inspector.
    /// </summary>
    [Serializable]
    public class StatEntry
    {
        public StatID Id;
        public float Value;
    }
}
