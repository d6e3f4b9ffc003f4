using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Cross-fades between two stacked images: _current is the visible one, _next fades in over it,
    /// then the two swap roles. A black or null sprite ends at alpha 0.
    /// </summary>
    public class BackgroundManager : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] Image _imageA;      // Active 
        [SerializeField] Image _imageB;      // Future 
        [SerializeField] Sprite _blackSprite;
        [SerializeField] bool _debug = false;
        [SerializeField][Range(0,1)]float _defaultTransparency = 0.3f;
        [SerializeField] float _defaultFadeTime = 0.1f;

        Image _current;
        Image _next;
        Coroutine _transitionRoutine;
        BackgroundData _bufferedRequest = new();
        float _targetTransparency = 1f;

        void Start()
        {
            _current = _imageA;
            SetAlpha(_current, _defaultTransparency);

            _next = _imageB;
            SetAlpha(_next, 0f);

            // SetBackground buffers any request made before Start, and only the latest one is
            // kept. It is replayed here, once both images are assigned.
            if (_bufferedRequest.IsValid)
            {
                SetBackground(_bufferedRequest);
                _bufferedRequest.Invalidate();
            }
        }

        public BackgroundData GetCurrentBackground()
        {
            // Fade time 0 means passing this back to SetBackground skips the loop and snaps
            // straight to the saved state.
            return new BackgroundData(_current.sprite, _current.color.a, 0f);
        }

        public void SetBackground(Sprite backgroundSprite)
        {
            // Negative transparency and fade time mean "use the inspector defaults". They are
            // resolved just before the transition starts.
            SetBackground(new BackgroundData(backgroundSprite, transparency: -1.0f, fadeTime: -1.0f));
        }

        public void SetBackground(BackgroundData request)
        {
            if ((_current == null) || (_next == null))
            {
                LogDebug("Not initialized yet, buffering request.");
                _bufferedRequest = request;
                return;
            }
            // Black is always targeted at transparency 0, whatever the request asked for.
            if ((request.Sprite == null) || (request.Sprite == _blackSprite))
            {
                LogDebug("Received null sprite, using black sprite instead.");
                request.Sprite = _blackSprite;
                request.Transparency = 0.0f;
            }

            // The same sprite at a different alpha still runs a full transition into a copy on
            // _next.
            if (request.Sprite == _current.sprite)
            {
                // Determine if we are already at the expected state (i.e current background is visible : sprite is the same AND transparency is target) 
                bool transparencyTargetIsSet =  Mathf.Approximately(
                    _current.color.a,
                    (request.Transparency < 0f) ? _defaultTransparency : request.Transparency);
                if (transparencyTargetIsSet)
                {
                    LogDebug("Requested background is already current, ignoring.");
                    return;
                }
                // otherwise, allow for a fade to default transparency
            }
            LogDebug("Setting new background " + request.Sprite.name);
            // we intend to do a fade, or whatever transition
            if (_transitionRoutine != null)
                StopCoroutine(_transitionRoutine);
            // The image showing more, as a half-faded incoming one, stays and fades out; the other
            // takes the new sprite.
            if (_next.color.a >= _current.color.a)
                SwapImages();
            // Defaults are resolved here, not earlier, so the already-current check above also
            // treats a negative value as the default transparency.
            if (request.Transparency < 0f)
                request.Transparency = _defaultTransparency;
            if (request.FadeTime < 0f)
                request.FadeTime = _defaultFadeTime;
            _targetTransparency = request.Transparency;
            // Any running transition was stopped above, so only one routine ever drives the two
            // images.
            _transitionRoutine = StartCoroutine(TransitionRoutine(request.Sprite, request.FadeTime));
        }

        public void SetBlackBackground(float fadeTime = -1.0f)
        {
            SetBackground(new BackgroundData(null, 0.0f, fadeTime: fadeTime));
        }

        IEnumerator TransitionRoutine(Sprite sprite, float fadeTime)
        {
            LogDebug("Starting transition routine. Duration : " + fadeTime);
            _next.sprite = sprite;
            SetAlpha(_next, 0f);
            // _current fades out from the alpha it shows now, not from the target, which is 0 for black.
            float from = _current.color.a;

            float t = 0f;
            while (t < fadeTime)
            {
                t += Time.deltaTime;
                // Worked example: target 0.3 with fade 0.1 s, current from 0.3. After 0.05 s, normalized
                // is 0.15, so current and next are both at 0.15.
                float normalized = fadeTime <= 0 ? _targetTransparency : t / fadeTime * _targetTransparency;
                SetAlpha(_current, from - t / fadeTime * from);
                SetAlpha(_next, normalized);
                yield return null;
            }

            // The last frame overshoots t, so the final alphas are set exactly here.
            SetAlpha(_current, 0f);
            SetAlpha(_next, _targetTransparency);
            LogDebug("Transition routine completed.");
            // After the swap, _current is the image now showing. GetCurrentBackground and the
            // same-sprite check both read it.
            SwapImages();
        }

        void SwapImages()
        {
            Image tmp = _current;
            _current = _next;
            _next = tmp;
        }

        static void SetAlpha(Image img, float a)
        {
            Color c = img.color;
            c.a = a;
            img.color = c;
        }

        void LogDebug(string message)
        {
            if (_debug)
            {
                Debug.Log("BackgroundManager : " + message);
            }
        }
    }
}
