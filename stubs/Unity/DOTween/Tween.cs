// Stand-in of DOTween's tweens (Tween, Tweener, Sequence, DOTween, Ease) for this game's console player.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public abstract class Tween
    {
        internal object target;
        internal GameObject link;
        internal bool isIndependentUpdate;
        internal Ease ease = Ease.OutQuad;
        internal float delay;
        internal float duration;
        internal float elapsed;
        internal bool active = true;
        internal bool completed;
        internal Sequence parent;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;

        /// <summary>Moves the tween to time (seconds since its start, after its delay).</summary>
        internal abstract void Goto(float time);

        internal void Finish()
        {
            completed = true;
            onComplete?.Invoke();
        }

        internal bool Dead =>
            (target is UnityEngine.Object o && o == null) || (!ReferenceEquals(link, null) && link == null);
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> m_Start;
        private Action<float> m_Apply;

        /// <summary>start runs when the tween first moves: it reads the start value and returns the setter of a progress 0..1.</summary>
        internal Tweener(object target, float duration, Func<Action<float>> start)
        {
            this.target = target;
            this.duration = duration;
            m_Start = start;
        }

        internal override void Goto(float time)
        {
            if (completed) return;
            float p = duration > 0f ? Mathf.Clamp01(time / duration) : 1f;
            if (!Dead)
            {
                if (m_Apply == null) m_Apply = m_Start();
                m_Apply(EaseCurve.Evaluate(ease, p));
            }
            onUpdate?.Invoke();
            if (p >= 1f) Finish();
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, Tween>> m_Children = new List<KeyValuePair<float, Tween>>();
        internal float m_LastStart;

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float at, Tween t)
        {
            TweenManager.s_Tweens.Remove(t);
            t.parent = this;
            m_Children.Add(new KeyValuePair<float, Tween>(at, t));
            m_LastStart = at;
            duration = Math.Max(duration, at + t.delay + t.duration);
        }

        internal override void Goto(float time)
        {
            if (completed) return;
            foreach (var child in m_Children.ToArray())
            {
                float local = Math.Min(time, duration) - child.Key - child.Value.delay;
                if (active && child.Value.active && local >= 0f) child.Value.Goto(local);
            }
            if (!active) return;
            onUpdate?.Invoke();
            if (time >= duration && m_Children.TrueForAll(c => c.Value.completed || !c.Value.active)) Finish();
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => TweenManager.Add(new Sequence());

        /// <summary>Kills the tweens of that target (completing them first when complete is true); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.s_Tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, targetOrId))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }
    }

    internal static class TweenManager
    {
        internal static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager() { StandIn.FrameHooks.Tweens += Tick; }

        internal static T Add<T>(T t) where T : Tween
        {
            s_Tweens.Add(t);
            return t;
        }

        private static void Tick()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (t.Dead)
                {
                    t.active = false;
                    continue;
                }
                t.elapsed += t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
                if (t.elapsed >= t.delay) t.Goto(t.elapsed - t.delay);
                if (t.completed) t.active = false;
            }
            s_Tweens.RemoveAll(t => !t.active);
        }
    }

    internal static class EaseCurve
    {
        internal static float Evaluate(Ease e, float t)
        {
            const float s = 1.70158f, s2 = s * 1.525f;
            float pi = Mathf.PI;
            if (e >= Ease.InQuad && e <= Ease.InOutQuint)
            {
                int n = (e - Ease.InQuad) / 3 + 2, kind = (e - Ease.InQuad) % 3;
                if (kind == 0) return Pow(t, n);
                if (kind == 1) return 1f - Pow(1f - t, n);
                return t < 0.5f ? Pow(2f, n - 1) * Pow(t, n) : 1f - Pow(-2f * t + 2f, n) / 2f;
            }
            switch (e)
            {
                case Ease.Unset: return Evaluate(Ease.OutQuad, t);
                case Ease.InSine: return 1f - Mathf.Cos(t * pi / 2f);
                case Ease.OutSine: return Mathf.Sin(t * pi / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(pi * t) - 1f) / 2f;
                case Ease.InExpo: return t <= 0f ? 0f : Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: return 1f + Pow(t - 1f, 3) * (s + 1f) + Pow(t - 1f, 2) * s;
                case Ease.InOutBack:
                    return t < 0.5f ? Pow(2f * t, 2) * ((s2 + 1f) * 2f * t - s2) / 2f : (Pow(2f * t - 2f, 2) * ((s2 + 1f) * (t * 2f - 2f) + s2) + 2f) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                case Ease.InElastic:
                    return t <= 0f ? 0f : t >= 1f ? 1f : -Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * (2f * pi / 3f));
                case Ease.OutElastic:
                    return t <= 0f ? 0f : t >= 1f ? 1f : Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * pi / 3f)) + 1f;
                case Ease.InOutElastic:
                    return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f
                        ? -(Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * pi / 4.5f))) / 2f
                        : Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * pi / 4.5f)) / 2f + 1f;
                case Ease.INTERNAL_Zero: return 1f;
                default: return t;
            }
        }

        private static float Pow(float a, float b) => (float)Math.Pow(a, b);

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}
