using System;
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The scene's full-screen fade to black: fades out, runs a step while the screen is black, then fades
    /// back in.
    /// </summary>
    public class ScreenFade : MonoBehaviour
    {
        private static ScreenFade _instance;

        [Tooltip("The full-screen black overlay; shown only while a fade runs.")]
        [SerializeField] private CanvasGroup _overlay;

        private void Awake()
        {
            _instance = this;
            _overlay.alpha = 0f;
            _overlay.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Fades to black over <paramref name="fadeOutSeconds"/>, runs <paramref name="onBlack"/>, then fades
        /// back in over <paramref name="fadeInSeconds"/> - unless the step returns false, which leaves the
        /// screen black (the step is leaving the scene).
        /// </summary>
        public static void Play(Func<bool> onBlack, bool unscaledTime, float fadeOutSeconds, float fadeInSeconds)
        {
            _instance.StartCoroutine(_instance.Fade(onBlack, unscaledTime, fadeOutSeconds, fadeInSeconds));
        }

        private IEnumerator Fade(Func<bool> onBlack, bool unscaledTime, float fadeOutSeconds, float fadeInSeconds)
        {
            _overlay.gameObject.SetActive(true);
            _overlay.transform.SetAsLastSibling();

            yield return FadeTo(1f, fadeOutSeconds, unscaledTime);

            if (onBlack())
            {
                yield return FadeTo(0f, fadeInSeconds, unscaledTime);
                _overlay.gameObject.SetActive(false);
            }
        }

        private IEnumerator FadeTo(float target, float seconds, bool unscaledTime)
        {
            float start = _overlay.alpha;
            float elapsed = 0f;

            while (elapsed < seconds)
            {
                elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                _overlay.alpha = Mathf.Lerp(start, target, elapsed / seconds);
                yield return null;
            }

            _overlay.alpha = target;
        }
    }
}
