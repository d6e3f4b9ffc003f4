/*
 * Drives a UIEffect's transition from the opening loader each frame. The transition rate follows
 * the bar progress currently on screen, between the empty and full settings, while the rotation
 * keeps turning at a fixed rate. With no effect assigned it does nothing, and with no loader it
 * holds the empty rate.
 */
using Coffee.UIEffects;
using UnityEngine;

namespace Boot
{
    /// <summary>Swaps the hat a transition rides by, with the loading bar.</summary>
    public class OpeningHatLoadingEffect : MonoBehaviour
    {
        [SerializeField] private OpeningSceneLoader _loader;
        [SerializeField] private UIEffect _effect;

        [Tooltip("Transition rate shown with the bar empty.")]
        [SerializeField, Range(0f, 1f)]
        private float _rateAtEmpty = 1f;

        [Tooltip("Transition rate shown with the bar full.")]
        [SerializeField, Range(0f, 1f)]
        private float _rateAtFull;

        [Tooltip("Transition rotation added per second of real time.")]
        [SerializeField]
        private float _rotationSpeed = 2f;

        private void Reset()
        {
            _effect = GetComponent<UIEffect>();
            _loader = FindAnyObjectByType<OpeningSceneLoader>();
        }

        private void Update()
        {
            if (_effect == null)
            {
                return;
            }

            float progress = _loader != null ? _loader.DisplayedProgress : 0f;
            // Example: with 1 at empty, 0 at full and progress 0.25, the rate is 0.75.
            _effect.transitionRate = Mathf.Lerp(_rateAtEmpty, _rateAtFull, progress);
            // Unscaled time keeps the rotation moving even when the time scale is zero. Repeat
            // wraps the sum into [0, 360), so the value stays bounded however long the scene runs.
            _effect.transitionRotation = Mathf.Repeat(_effect.transitionRotation + _rotationSpeed * Time.unscaledDeltaTime, 360f);
        }
    }
}
