namespace Player
{
    /// <summary>How AccountData.Load found the campaign's save.</summary>
    public enum AccountLoadResult
    {
        /// <summary>The save was read.</summary>
        Loaded,
        /// <summary>No save yet: fresh data was made.</summary>
        Created,
        /// <summary>The save is of another major version or unreadable: the campaign is to be replaced.</summary>
        Deprecated,
    }
}
