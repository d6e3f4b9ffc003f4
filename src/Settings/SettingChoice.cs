namespace Settings
{
    /// <summary>One value a setting can take, with what the settings page shows for it.</summary>
    public class SettingChoice
    {
        public SettingChoice(string value, string labelKey = null, string percentLabel = null)
        {
            Value = value;
            LabelKey = labelKey;
            PercentLabel = percentLabel;
        }

        /// <summary>The stored value (an invariant-culture string).</summary>
        public string Value { get; }

        /// <summary>Localization key of the label; null when the choice shows its percent label.</summary>
        public string LabelKey { get; }

        /// <summary>Shown as is when there is no label key, e.g. "110%".</summary>
        public string PercentLabel { get; }
    }
}
