namespace Settings
{
    /// <summary>Which waits the animation speed setting scales.</summary>
    public enum AnimationSpeedCategory
    {
        /// <summary>Keeps the authored duration whatever the setting: the same value as ProtectedSynced.</summary>
        NONE = 0,
        /// <summary>Timed in step with other sequences: never scaled.</summary>
        ProtectedSynced = NONE,
        /// <summary>Presentation animations: follow the player's animation speed.</summary>
        Presentation = 1,
    }
}
