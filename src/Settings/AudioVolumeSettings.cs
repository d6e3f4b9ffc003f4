using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Settings
{
    /// <summary>
    /// Turns a 0..1 volume setting into mixer parameter values and focus-dependent muting, whatever
    /// the audio sources carrying those voices are.
    /// </summary>
    public static class AudioVolumeSettings
    {
        public const string MasterParameter = "MasterVolume";
        public const string MusicParameter = "MusicVolume";
        public const string EffectsParameter = "EffectsVolume";
        public const string InterfaceParameter = "InterfaceVolume";
        /// <summary>
        /// Must match the mixer's exposed parameter names exactly. A mismatch only shows up as
        /// SetFloat returning false.
        /// </summary>
        public const string AmbientParameter = "AmbientVolume";

        /// <summary>
        /// The music volume fresh profiles start at.
        /// </summary>
        public const float DefaultMusicVolume = 0.35f;

        /// <summary>
        /// The mixer's floor reading, used as silence.
        /// </summary>
        private const float SilentDecibels = -80f;

        /// <summary>
        /// Static and never cleared, so each parameter warns at most once per session whatever the
        /// reason.
        /// </summary>
        private static readonly HashSet<string> _reportedMissingParameters = new HashSet<string>();
        /// <summary>
        /// Starts true, so the preference has no effect until SetFocused(false) arrives.
        /// </summary>
        private static bool _focused = true;

        /// <summary>0..1 linear to the dB an AudioMixer expects. Silence (and anything below audibility)
        /// maps to the mixer's floor reading rather than -infinity.</summary>
        public static float ToDecibels(float volume)
        {
            // 1 gives 0 dB, 0.5 about -6 dB, and 0.35 about -9.1 dB. The cutoff 0.0001 is exactly
            // -80 dB, so the curve meets the floor without a jump. Above 1 is not clamped and
            // gives positive gain.
            if (volume <= 0.0001f) return SilentDecibels;
            return Mathf.Max(SilentDecibels, 20f * Mathf.Log10(volume));
        }

        /// <summary>
        /// Pushes one of the volume settings (<see cref="MasterParameter"/>, <see cref="MusicParameter"/>,
        /// <see cref="EffectsParameter"/>, <see cref="InterfaceParameter"/>) into the settings service's
        /// mixer. A parameter the mixer does not expose logs once and is skipped rather than erroring -
        /// <c>AudioMixer.SetFloat</c> itself returns false with no message at all.
        /// </summary>
        public static void ApplyVolume(string parameter, float volume)
        {
            SettingsService service = SettingsService.Instance;
            AudioMixer mixer = service != null ? service.AudioMixer : null;

            if (mixer == null)
            {
                ReportMissing(parameter, "no audio mixer is assigned to the settings service");
                return;
            }

            if (!mixer.SetFloat(parameter, ToDecibels(volume)))
            {
                ReportMissing(parameter, "the mixer does not expose it");
            }
        }

        /// <summary>
        /// Re-applies the mute-when-unfocused preference after the setting changed; the value itself is
        /// read back from the settings service.
        /// </summary>
        public static void ApplyMuteWhenUnfocused(string _)
        {
            Refresh();
        }

        /// <summary>
        /// Records whether the application has focus and re-applies the mute preference.
        /// </summary>
        public static void SetFocused(bool focused)
        {
            _focused = focused;
            Refresh();
        }

        private static void Refresh()
        {
            // Applied to AudioListener.volume, after the whole mixer. Unmuting always writes 1.
            AudioListener.volume = !_focused && SettingsService.GetBool(SettingsService.MuteUnfocusedKey)
                ? 0f
                : 1f;
        }

        private static void ReportMissing(string parameter, string reason)
        {
            // HashSet.Add returns false for a parameter already reported.
            if (!_reportedMissingParameters.Add(parameter)) return;

            Debug.LogWarning(
                $"SETTINGS : Volume '{parameter}' is not applied - {reason}.");
        }
    }
}
