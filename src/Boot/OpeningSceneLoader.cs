/*
 * Runs the opening scene's loading sequence. Start waits for localization to initialize and then
 * loads the game scene with activation held back, while Update eases the shown bar toward the
 * target those coroutines set. Localization fills the first share of the bar and the scene load
 * fills the rest. Once the bar has been drawn at 100%, the listed graphics fade out, and only then
 * is the scene allowed to activate. Other components read the shown progress, which never
 * decreases.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Boot
{
    /// <summary>
    /// Time line of the opening scene: fills the loading bar and opens the game
    /// scene once it is full. Localization is initialized first, on its own.
    /// </summary>
    public class OpeningSceneLoader : MonoBehaviour
    {
        // AsyncOperation stops here until activation is allowed: 90% scene data
        // loaded, the last 10% being the activation itself.
        private const float SceneLoadedProgress = 0.9f;

        [SerializeField] private string _sceneName = "DungeonScene";

        [Tooltip("Filled by its anchors: anchorMax.x is the progress, so a sliced sprite keeps its corners.")]
        [SerializeField] private RectTransform _fill;
        [SerializeField] private TMP_Text _percentText;

        [Tooltip("Faded to transparent once the bar is full, before the switch.")]
        [SerializeField] private Graphic[] _fadeOutGraphics;

        [Tooltip("Share of the bar given to localization initialization; the scene load takes the rest.")]
        [SerializeField, Range(0f, 1f)]
        private float _localizationShare = 0.2f;

        [Tooltip("Fastest the bar may move, in full bars per second of real time.")]
        [SerializeField, Min(0.01f)]
        private float _barSpeed = 1.5f;

        [Tooltip("Seconds of real time the fade takes; 0 switches as soon as 100% has been shown.")]
        [SerializeField, Min(0f)]
        private float _fadeOutDuration = 0.4f;

        /// <summary>
        /// Progress reached by the coroutines, from 0 to 1. The bar chases it.
        /// </summary>
        private float _target;
        /// <summary>
        /// Progress on screen. It only rises, by at most _barSpeed per second.
        /// </summary>
        private float _displayed;
        /// <summary>
        /// Last percent written to the text. It starts at -1 so the first Show always writes "0%".
        /// </summary>
        private int _shownPercent = -1;

        public float DisplayedProgress => _displayed;

        private void Awake()
        {
            // Awake runs before Start's coroutine, so the bar and text read 0% from the first
            // frame.
            Show(0f);
        }

        private IEnumerator Start()
        {
            yield return InitializeLocalization();
            yield return LoadScene();
        }

        private void Update()
        {
            // Max stops the bar from moving back if the target is ever lower. Example: at speed
            // 1.5 and 60 fps, the bar moves at most 0.025 a frame, so a jump from empty to full
            // takes about two-thirds of a second.
            _displayed = Mathf.MoveTowards(_displayed, Mathf.Max(_displayed, _target), _barSpeed * Time.unscaledDeltaTime);
            Show(_displayed);
        }

        private IEnumerator InitializeLocalization()
        {
            AsyncOperationHandle<LocalizationSettings> operation = LocalizationSettings.InitializationOperation;
            // The loop runs only while the handle is valid and unfinished.
            while (operation.IsValid() && !operation.IsDone)
            {
                // Example: a share of 0.2 at 50% complete gives a target of 0.1.
                _target = _localizationShare * operation.PercentComplete;
                yield return null;
            }

            if (!operation.IsValid() || operation.Status != AsyncOperationStatus.Succeeded)
            {
                // The game scene must still open, with the default locale.
                Debug.LogError($"{nameof(OpeningSceneLoader)} : localization initialization failed, loading {_sceneName} anyway. {(operation.IsValid() ? operation.OperationException : null)}");
            }

            // Set whether or not initialization succeeded, so the scene load starts from the end
            // of the localization share.
            _target = _localizationShare;
        }

        private IEnumerator LoadScene()
        {
            if (!Application.CanStreamedLevelBeLoaded(_sceneName))
            {
                Debug.LogError($"{nameof(OpeningSceneLoader)} : scene '{_sceneName}' is not in the build scene list.");
                // The bar then stops at the localization share and no scene is opened.
                yield break;
            }

            AsyncOperation load = SceneManager.LoadSceneAsync(_sceneName, LoadSceneMode.Single);
            // Holding activation back lets the bar finish and the fade run before the switch at
            // the end.
            load.allowSceneActivation = false;

            while (load.progress < SceneLoadedProgress)
            {
                // Example: with a share of 0.2 and progress 0.45, 0.45 / 0.9 = 0.5, so the target
                // is 0.2 + 0.8 × 0.5 = 0.6.
                _target = _localizationShare + (1f - _localizationShare) * Mathf.Clamp01(load.progress / SceneLoadedProgress);
                yield return null;
            }

            _target = 1f;

            // The bar eases up to 100%, then the fade starts, then the switch.
            while (_displayed < 1f)
            {
                yield return null;
            }

            // Update has already drawn the full bar this frame. The extra yield lets that frame
            // reach the screen before fading.
            yield return null;
            yield return FadeOut();

            // Only now can the load complete. Single mode replaces this scene.
            load.allowSceneActivation = true;
        }

        private IEnumerator FadeOut()
        {
            if (_fadeOutDuration <= 0f || _fadeOutGraphics == null || _fadeOutGraphics.Length == 0)
            {
                yield break;
            }

            // Alpha falls linearly in real time. Example: for a duration of 0.4 and 0.1 elapsed,
            // alpha is 0.75.
            for (float elapsed = 0f; elapsed < _fadeOutDuration; elapsed += Time.unscaledDeltaTime)
            {
                SetFadeAlpha(1f - elapsed / _fadeOutDuration);
                yield return null;
            }

            // The loop exits before the elapsed time reaches the duration, so full transparency is
            // set explicitly.
            SetFadeAlpha(0f);

            // Leave the transparent frame on screen for a moment.
            yield return null;
        }

        private void SetFadeAlpha(float alpha)
        {
            foreach (Graphic graphic in _fadeOutGraphics)
            {
                if (graphic != null)
                {
                    // The renderer alpha is set, and each Graphic's color is left as it is.
                    graphic.canvasRenderer.SetAlpha(alpha);
                }
            }
        }

        private void Show(float progress)
        {
            if (_fill != null)
            {
                // Only the x anchor changes. Y stays as laid out.
                _fill.anchorMax = new Vector2(progress, _fill.anchorMax.y);
            }

            // Floor, so 100% is on screen only once the bar is full.
            int percent = Mathf.FloorToInt(progress * 100f);
            // The text is rewritten only when the whole percent changes. Example: 0.999 floors to
            // 99.
            if (_percentText != null && percent != _shownPercent)
            {
                _shownPercent = percent;
                _percentText.text = percent + "%";
            }
        }
    }
}
