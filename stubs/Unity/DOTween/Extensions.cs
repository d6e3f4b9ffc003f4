// Stand-in of DOTween's extension methods (shortcuts, settings, control) for this game's console player.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static Tweener Make(object target, float duration, System.Func<System.Action<float>> start) =>
            TweenManager.Add(new Tweener(target, duration, start));

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            Make(target, duration, () =>
            {
                float from = target.alpha;
                return p => target.alpha = from + (endValue - from) * p;
            });

        /// <summary>
        /// snapping is ignored here; DOTween with snapping rounds the moved value to whole numbers.
        /// </summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Make(target, duration, () =>
            {
                float from = target.position.y;
                return p =>
                {
                    Vector3 v = target.position;
                    v.y = from + (endValue - from) * p;
                    target.position = v;
                };
            });

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = Vector3.LerpUnclamped(from, endValue, p);
            });

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Make(target, duration, () =>
            {
                Quaternion from = target.localRotation, to = Quaternion.Euler(endValue);
                return p => target.localRotation = Quaternion.SlerpUnclamped(from, to, p);
            });

        /// <summary>Shakes the local scale around its start and ends back on it.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                // elasticity is ignored: the shake is a sine of vibrato half-waves fading linearly
                // to zero, whereas DOTween uses elasticity to set how far each swing goes back
                // past the start.
                return p => target.localScale = from + punch * Punch(p, vibrato);
            }).SetEase(Ease.Linear);

        /// <summary>Shakes the local position around its start and ends back on it.</summary>
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) =>
            Make(target, duration, () =>
            {
                Vector3 from = target.localPosition;
                return p => target.localPosition = from + punch * Punch(p, vibrato);
            }).SetEase(Ease.Linear);

        private static float Punch(float p, int vibrato) => p >= 1f ? 0f : Mathf.Sin(p * Mathf.PI * Mathf.Max(1, vibrato)) * (1f - p);

        /// <summary>Kills this target's tweens; with complete, they jump to their end first (OnComplete runs).</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { t.link = gameObject; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Add(s.m_LastStart, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.m_LastStart = s.duration; s.duration += interval; return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; with complete, it jumps to its end first (OnComplete runs).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && !t.completed) t.Goto(t.duration + 1e6f);
            t.active = false;
            if (t is Sequence s) s.m_Children.ForEach(c => c.Value.active = false);
        }
    }
}
