/*
 * Shows and hides one menu page. Open cancels any running fade, activates the page, draws it on
 * top and restores full alpha. Close fades the CanvasGroup alpha to zero over the transition time,
 * then deactivates the page; otherwise it closes at once.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// One page of a MenuController's stack. Opening shows it; closing hides it, fading out first when its
    /// entry mode is FADE.
    /// </summary>
    public class Page : MonoBehaviour
    {
        [SerializeField] private EntryMode _entryMode = EntryMode.DO_NOTHING;

        [SerializeField] private float _transitionSeconds = 0.2f;

        private Coroutine _transition;

        public void Open()
        {
            // Opening mid-fade stops the fade, which would otherwise deactivate the page just
            // reopened.
            StopTransition();
            gameObject.SetActive(true);
            transform.SetAsLastSibling();

            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = 1f;
            }
        }

        /// <summary>Closes the page with its transition.</summary>
        public void Close()
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            // A coroutine cannot start on an inactive object, so an inactive page closes
            // instantly.
            if (_entryMode != EntryMode.FADE || group == null || !gameObject.activeInHierarchy)
            {
                CloseInstant();
                return;
            }

            StopTransition();
            _transition = StartCoroutine(FadeOut(group));
        }

        /// <summary>Closes the page at once, without its transition.</summary>
        public void CloseInstant()
        {
            StopTransition();
            gameObject.SetActive(false);
        }

        private IEnumerator FadeOut(CanvasGroup group)
        {
            float elapsed = 0f;
            while (elapsed < _transitionSeconds)
            {
                elapsed += Time.unscaledDeltaTime;
                // With 0.2 seconds, 0.05 elapsed gives alpha 0.75; unscaled time keeps the fade
                // running when the game is paused.
                group.alpha = 1f - Mathf.Clamp01(elapsed / _transitionSeconds);
                yield return null;
            }

            // Cleared first so CloseInstant does not stop this coroutine from within.
            _transition = null;
            CloseInstant();
        }

        private void StopTransition()
        {
            if (_transition != null)
            {
                StopCoroutine(_transition);
                _transition = null;
            }
        }
    }
}
