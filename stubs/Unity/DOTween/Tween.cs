// Stand-in of DOTween's tweens (Tween, Tweener, Sequence, DOTween, Ease) for this game's console player.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum RotateMode { Fast }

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
        internal float duration;
        internal float elapsed;
        internal bool active = true;
        internal bool completed;
        internal Sequence parent;
        internal TweenCallback onComplete;

        /// <summary>Moves the tween to time (seconds since its start).</summary>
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
            duration = Math.Max(duration, at + t.duration);
        }

        internal override void Goto(float time)
        {
            if (completed) return;
            foreach (var child in m_Children.ToArray())
            {
                float local = Math.Min(time, duration) - child.Key;
                if (active && child.Value.active && local >= 0f) child.Value.Goto(local);
            }
            if (!active) return;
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
                // Tweens are matched by target only; DOTween's Kill(targetOrId) also matches
                // tweens by their ID.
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

        internal static T Add<T>(T t) where T : Tween
        {
            s_Tweens.Add(t);
            return t;
        }

        /// <summary>The tweens stage of the player's frame.</summary>
        internal static void Tick()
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
                t.Goto(t.elapsed);
                if (t.completed) t.active = false;
            }
            s_Tweens.RemoveAll(t => !t.active);
        }
    }

    internal static class EaseCurve
    {
        /// <summary>The power eases (Quad to Quint; Unset is OutQuad). The others run linear here: nothing is drawn.</summary>
        internal static float Evaluate(Ease e, float t)
        {
            if (e == Ease.Unset) e = Ease.OutQuad;
            if (e < Ease.InQuad || e > Ease.InOutQuint) return t;
            int n = (e - Ease.InQuad) / 3 + 2, kind = (e - Ease.InQuad) % 3;
            if (kind == 0) return Pow(t, n);
            if (kind == 1) return 1f - Pow(1f - t, n);
            return t < 0.5f ? Pow(2f, n - 1) * Pow(t, n) : 1f - Pow(-2f * t + 2f, n) / 2f;
        }

        private static float Pow(float a, float b) => (float)Math.Pow(a, b);
    }
}
