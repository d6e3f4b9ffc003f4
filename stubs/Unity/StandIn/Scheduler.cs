// Stand-in of Unity's coroutine and Invoke scheduling for this game's console player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StandIn
{
    internal static class Scheduler
    {
        private sealed class Routine
        {
            public MonoBehaviour Owner;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public Coroutine Handle;
            public object Wait;
            public int ReadyFrame;
            public float Due;
            public bool Done;
        }

        private sealed class Timer
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
        }

        private static readonly List<Routine> s_Routines = new List<Routine>();
        private static readonly List<Timer> s_Timers = new List<Timer>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { Owner = owner, Handle = new Coroutine() };
            r.Stack.Push(routine);
            s_Routines.Add(r);
            Advance(r);
            return r.Handle;
        }

        /// <summary>Stops the owner's coroutine of that handle, or all of them when handle is null.</summary>
        internal static void Stop(MonoBehaviour owner, Coroutine handle)
        {
            foreach (Routine r in s_Routines.Where(r => ReferenceEquals(r.Owner, owner) && (handle == null || r.Handle == handle)).ToList())
            {
                Finish(r);
            }
        }

        private static void Finish(Routine r)
        {
            r.Done = true;
            s_Routines.Remove(r);
        }

        private static void Advance(Routine r)
        {
            while (!r.Done)
            {
                if (r.Stack.Count == 0)
                {
                    Finish(r);
                    return;
                }
                IEnumerator top = r.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, r.Owner);
                    Finish(r);
                    return;
                }
                if (!moved)
                {
                    r.Stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    r.Stack.Push(nested);
                    continue;
                }
                r.Wait = top.Current;
                r.ReadyFrame = Time.frameCount + 1;
                r.Due = r.Wait is WaitForSeconds w ? Time.time + w.m_Seconds : 0f;
                return;
            }
        }

        private static bool Ready(Routine r)
        {
            if (Time.frameCount < r.ReadyFrame)
            {
                return false;
            }
            switch (r.Wait)
            {
                case WaitForSeconds _: return Time.time >= r.Due - 1e-4f;
                case AsyncOperation operation: return operation.isDone;
                case Coroutine other: return !s_Routines.Any(o => o.Handle == other);
                // Every other yielded value resumes like yield null, after Update of the next
                // frame. So a WaitForEndOfFrame or WaitForFixedUpdate that reaches this case loses
                // the timing Unity gives it.
                default: return true;
            }
        }

        internal static void StepCoroutines()
        {
            foreach (Routine r in s_Routines.ToArray())
            {
                if (!r.Done && Ready(r))
                {
                    Advance(r);
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            if (World.FindMethod(owner.GetType(), method, Type.EmptyTypes) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_Timers.Add(new Timer { Owner = owner, Method = method, Due = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method) => s_Timers.RemoveAll(t => t.Owner == (object)owner && (method == null || t.Method == method));

        internal static void StepInvokes()
        {
            foreach (Timer t in s_Timers.Where(t => t.Due <= Time.time + 1e-4f).ToList())
            {
                if (s_Timers.Remove(t) && !t.Owner.m_Destroyed)
                {
                    World.CallMessage(t.Owner, t.Method);
                }
            }
        }
    }
}
