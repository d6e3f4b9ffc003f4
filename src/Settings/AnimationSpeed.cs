using System.Collections.Generic;

namespace Settings
{
    /// <summary>
    /// The duration scale behind <c>game.animation_speed</c>. Call sites keep their authored timings and
    /// pass them through <see cref="Scale"/> with their category, so protected-synced sequences keep
    /// their timing while presentation animations follow the player's setting.
    /// </summary>
    public static class AnimationSpeed
    {
        public const string Normal = "normal";
        public const string Fast = "fast";
        public const string VeryFast = "very_fast";

        /// <summary>
        /// Stored values must match the constants CurrentFactor switches on. Anything else plays at
        /// Normal.
        /// </summary>
        public static readonly IReadOnlyList<SettingChoice> Choices = new SettingChoice[]
        {
            new SettingChoice(Normal, "ui_settings_speed_normal"),
            new SettingChoice(Fast, "ui_settings_speed_fast"),
            new SettingChoice(VeryFast, "ui_settings_speed_very_fast")
        };

        /// <summary>
        /// The time one authored <paramref name="seconds"/> animation should play in at the player's
        /// current setting. Protected-synced sequences are returned untouched, whatever the setting.
        /// </summary>
        public static float Scale(AnimationSpeedCategory category, float seconds)
        {
            if (category == AnimationSpeedCategory.ProtectedSynced) return seconds;
            // A 0.6s animation plays in 0.4s at factor 1.5, and in 0.3s at factor 2.
            return seconds / CurrentFactor();
        }

        /// <summary>
        /// The speed factor for the current animation speed setting, falling back to 1 when no settings
        /// config is bound or the configured factor is not positive.
        /// </summary>
        public static float CurrentFactor()
        {
            SettingsService settingsService = SettingsService.Instance;
            SettingsConfig config = settingsService != null ? settingsService.Config : null;
            if (config == null) return 1f;

            float factor;
            // Unset or unrecognised values fall to the default branch and use NormalSpeedFactor.
            switch (SettingsService.Get(SettingsService.AnimationSpeedKey))
            {
                case Fast: factor = config.FastSpeedFactor; break;
                case VeryFast: factor = config.VeryFastSpeedFactor; break;
                default: factor = config.NormalSpeedFactor; break;
            }

            // Keeps Scale from dividing by zero or returning a negative duration.
            return factor > 0f ? factor : 1f;
        }
    }
}
