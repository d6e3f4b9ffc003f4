using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Settings
{
    /// <summary>
    /// Sizes a screen-space canvas by the <c>video.ui_scale</c> setting, without touching its elements.
    ///
    /// In CanvasScaler's <c>ScaleWithScreenSize</c> mode, the canvas is rendered at
    /// <c>screen / referenceResolution</c>, only emphasised towards one axis by <c>matchWidthOrHeight</c>.
    /// Dividing the authored reference resolution by the scale therefore resizes the whole canvas, with no
    /// per-element cost.
    /// </summary>
    [RequireComponent(typeof(CanvasScaler))]
    public class CanvasScaleTarget : MonoBehaviour
    {
        /// <summary>The scale the scenes are authored at.</summary>
        public const string DefaultScale = "1";

        /// <summary>
        /// Values are invariant-culture strings, read back through Parse.
        /// </summary>
        public static readonly IReadOnlyList<SettingChoice> ScaleChoices = new SettingChoice[]
        {
            new SettingChoice("0.9", percentLabel: "90%"),
            new SettingChoice("1", percentLabel: "100%"),
            new SettingChoice("1.1", percentLabel: "110%"),
            new SettingChoice("1.25", percentLabel: "125%"),
        };

        /// <summary>
        /// Enabled targets only. OnEnable adds and OnDisable removes, so ApplyToAll never reaches a
        /// disabled canvas.
        /// </summary>
        private static readonly List<CanvasScaleTarget> _active = new List<CanvasScaleTarget>();

        private CanvasScaler _scaler;
        private Vector2 _authoredReferenceResolution;
        /// <summary>
        /// The authored resolution is captured once, so every scale divides the original rather
        /// than compounding. With 1920x1080, 1.25 gives 1536x864, and a later 0.9 gives about
        /// 2133x1200.
        /// </summary>
        private bool _recorded;

        private void Awake()
        {
            Record();
        }

        private void OnEnable()
        {
            _active.Add(this);

            // Picks the current value up when the canvas is enabled; later changes reach it through
            // ApplyToAll.
            ApplyScale(CurrentScale());
        }

        private void OnDisable()
        {
            _active.Remove(this);
        }

        public static void ApplyToAll(string value)
        {
            float scale = Parse(value);
            foreach (CanvasScaleTarget target in _active)
            {
                target.ApplyScale(scale);
            }
        }

        private void Record()
        {
            if (_recorded) return;

            _scaler = GetComponent<CanvasScaler>();
            _authoredReferenceResolution = _scaler.referenceResolution;
            _recorded = true;
        }

        private void ApplyScale(float scale)
        {
            // Idempotent. Whichever of Awake or ApplyScale runs first records the resolution.
            Record();
            // Other scaler modes are left as authored.
            if (_scaler.uiScaleMode != CanvasScaler.ScaleMode.ScaleWithScreenSize) return;

            // Parse already rejects non-positive input. This floor caps the reference resolution
            // at ten times the authored size.
            _scaler.referenceResolution = _authoredReferenceResolution / Mathf.Max(scale, 0.1f);
        }

        private static float CurrentScale()
        {
            return Parse(SettingsService.Get(SettingsService.UiScaleKey));
        }

        private static float Parse(string value)
        {
            // The invariant culture reads "1.25" even where the system uses comma decimals.
            // Unparseable, zero or negative input gives 1.
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float scale) &&
                   scale > 0f
                ? scale
                : 1f;
        }
    }
}
