/*
 * Stores the three animation speed factors as an asset for the settings code to read.
 */
using UnityEngine;

namespace Settings
{
    /// <summary>The tuning behind the player's settings: the animation speed factors.</summary>
    [CreateAssetMenu(fileName = "SettingsConfig", menuName = "Create/DcgAssets/Settings Config")]
    public class SettingsConfig : ScriptableObject
    {
        [Tooltip("Durations are divided by the factor of the chosen animation speed.")]
        [SerializeField] private float _normalSpeedFactor = 1f;
        [SerializeField] private float _fastSpeedFactor = 1.5f;
        [SerializeField] private float _veryFastSpeedFactor = 2f;

        public float NormalSpeedFactor => _normalSpeedFactor;

        public float FastSpeedFactor => _fastSpeedFactor;

        public float VeryFastSpeedFactor => _veryFastSpeedFactor;
    }
}
