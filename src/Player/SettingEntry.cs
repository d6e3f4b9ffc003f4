namespace Player
{
    /// <summary>One stored setting: its key and its value as a string.</summary>
    [System.Serializable]
    public class SettingEntry
    {
        public string Key;

        public string Value;
    }
}
