using UnityEngine;

namespace UI
{
    /// <summary>
    /// One background request for BackgroundManager. The default value is an invalid (empty)
    /// request; a constructed one is valid even with a null sprite, which asks for black.
    /// A negative transparency or fade time means "the manager's default".
    /// </summary>
    public struct BackgroundData
    {
        public Sprite Sprite;
        public float Transparency;
        public float FadeTime;
        private bool _isValid;

        public BackgroundData(Sprite sprite, float transparency, float fadeTime)
        {
            Sprite = sprite;
            Transparency = transparency;
            FadeTime = fadeTime;
            _isValid = true;
        }

        public bool IsValid => _isValid;

        public void Invalidate()
        {
            _isValid = false;
        }
    }
}
