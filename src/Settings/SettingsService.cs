/*
 * Maps each setting key to a default value, the choices the settings page offers, and an optional
 * applier. Values are read from the current PlayerProfile, falling back to the default. Set stores
 * a value in the profile and runs that key's applier at once, while Start runs every applier so
 * stored values take effect when the scene starts. Volume strings are parsed with the invariant
 * culture and passed to AudioVolumeSettings, which also receives focus changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Player;
using UnityEngine;
using UnityEngine.Audio;

namespace Settings
{
    /// <summary>
    /// The player's settings: their keys, default values and choices, the values kept in the player
    /// profile, and the appliers a change runs. The scene's instance holds the settings config and the
    /// audio mixer.
    /// </summary>
    public class SettingsService : MonoBehaviour
    {
        /// <summary>
        /// These strings are the keys stored in the profile's settings list, so a stored value is
        /// found only under the same key.
        /// </summary>
        public const string AnimationSpeedKey = "game.animation_speed";
        public const string UiScaleKey = "video.ui_scale";
        public const string MuteUnfocusedKey = "audio.mute_unfocused";
        public const string MasterVolumeKey = "audio.master_volume";
        public const string MusicVolumeKey = "audio.music_volume";
        public const string EffectsVolumeKey = "audio.effects_volume";
        public const string InterfaceVolumeKey = "audio.interface_volume";

        /// <summary>
        /// The values are "true" and "false" so that GetBool's bool.TryParse can read them.
        /// </summary>
        private static readonly IReadOnlyList<SettingChoice> OnOffChoices = new SettingChoice[]
        {
            new SettingChoice("true", "ui_settings_on"),
            new SettingChoice("false", "ui_settings_off"),
        };

        /// <summary>
        /// Volumes are stored as invariant-culture fractions from 0 to 1; for example, "0.35" is
        /// shown as "35%".
        /// </summary>
        private static readonly IReadOnlyList<SettingChoice> VolumeChoices = new SettingChoice[]
        {
            new SettingChoice("0", percentLabel: "0%"),
            new SettingChoice("0.1", percentLabel: "10%"),
            new SettingChoice("0.25", percentLabel: "25%"),
            new SettingChoice("0.35", percentLabel: "35%"),
            new SettingChoice("0.5", percentLabel: "50%"),
            new SettingChoice("0.75", percentLabel: "75%"),
            new SettingChoice("1", percentLabel: "100%"),
        };

        /// <summary>Every setting: its default value, its choices and what applies a new value (null: read when used).</summary>
        private static readonly Dictionary<string, (string DefaultValue, IReadOnlyList<SettingChoice> Choices, Action<string> Apply)> Registry =
            new Dictionary<string, (string, IReadOnlyList<SettingChoice>, Action<string>)>
            {
                { AnimationSpeedKey, (AnimationSpeed.Normal, AnimationSpeed.Choices, null) },
                { UiScaleKey, (CanvasScaleTarget.DefaultScale, CanvasScaleTarget.ScaleChoices, CanvasScaleTarget.ApplyToAll) },
                { MuteUnfocusedKey, ("false", OnOffChoices, AudioVolumeSettings.ApplyMuteWhenUnfocused) },
                { MasterVolumeKey, ("1", VolumeChoices, value => ApplyVolume(AudioVolumeSettings.MasterParameter, value)) },
                { MusicVolumeKey, (Invariant(AudioVolumeSettings.DefaultMusicVolume), VolumeChoices, value => ApplyVolume(AudioVolumeSettings.MusicParameter, value)) },
                { EffectsVolumeKey, ("1", VolumeChoices, value => ApplyVolume(AudioVolumeSettings.EffectsParameter, value)) },
                { InterfaceVolumeKey, ("1", VolumeChoices, value => ApplyVolume(AudioVolumeSettings.InterfaceParameter, value)) },
            };

        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null until the scene's instance has
        /// woken.
        /// </summary>
        public static SettingsService Instance { get; private set; }

        [SerializeField] private SettingsConfig _config;

        [Tooltip("The mixer exposing the volume parameters of AudioVolumeSettings.")]
        [SerializeField] private AudioMixer _audioMixer;

        public SettingsConfig Config => _config;

        public AudioMixer AudioMixer => _audioMixer;

        /// <summary>The stored value of the setting, else its default; null for an unknown key.</summary>
        public static string Get(string key)
        {
            // Until PlayerProfile.LoadCurrent has run, Instance is null and every key falls back
            // to its default.
            string stored = PlayerProfile.Instance != null ? PlayerProfile.Instance.GetSetting(key) : null;
            if (stored != null)
            {
                return stored;
            }

            // A key missing from both the profile and the registry gives null.
            return Registry.TryGetValue(key, out var setting) ? setting.DefaultValue : null;
        }

        public static bool GetBool(string key)
        {
            // A missing, unknown or unparsable value reads as false.
            return bool.TryParse(Get(key), out bool value) && value;
        }

        /// <summary>The values the settings page offers for the setting.</summary>
        public static IReadOnlyList<SettingChoice> Choices(string key)
        {
            // The dictionary indexer throws KeyNotFoundException for a key that is not registered.
            return Registry[key].Choices;
        }

        /// <summary>Stores the value in the profile (written at the next profile save) and applies it.</summary>
        public static void Set(string key, string value)
        {
            // Needs a loaded profile; SetSetting only marks it dirty, so the file is written at a
            // later Save or SaveIfDirty.
            PlayerProfile.Instance.SetSetting(key, value);
            Debug.Log($"SETTINGS : {key} = {value}");
            // A setting with a null applier, such as animation speed, takes effect only where its
            // value is next read.
            Registry[key].Apply?.Invoke(value);
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            // Values stored in the profile take effect at every scene start.
            foreach (KeyValuePair<string, (string DefaultValue, IReadOnlyList<SettingChoice> Choices, Action<string> Apply)> setting in Registry)
            {
                // Each applier gets the stored value, or the default when none is stored.
                setting.Value.Apply?.Invoke(Get(setting.Key));
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            AudioVolumeSettings.SetFocused(hasFocus);
        }

        private void OnDestroy()
        {
            // Clears the static reference only if no other instance has replaced it since.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private static void ApplyVolume(string parameter, string value)
        {
            // An unparsable value falls back to full volume, 1.
            float volume = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed) ? parsed : 1f;
            AudioVolumeSettings.ApplyVolume(parameter, volume);
        }

        private static string Invariant(float value)
        {
            // For example, 0.5f becomes "0.5" in every locale, never "0,5", so it matches the
            // choice strings.
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
