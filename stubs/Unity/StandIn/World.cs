// Stand-in of Unity's object world for this game's console player: live objects, lifecycle messages and the frame stages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class World
    {
        private static readonly List<Transform> s_Roots = new List<Transform>();
        private static readonly List<Transform> s_PrefabRoots = new List<Transform>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<GameObject> s_Pending = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        // While true (before the player runs and while a scene builder runs) Awake/OnEnable wait for FlushPending.
        internal static bool Deferring = true;

        internal static List<Transform> RootList(GameObject go) => go.m_IsPrefab ? s_PrefabRoots : s_Roots;
        internal static void AddRoot(GameObject go) => RootList(go).Add(go.m_Transform);
        internal static IReadOnlyList<Transform> Roots => s_Roots;
        internal static IEnumerable<GameObject> SceneObjects() => s_Roots.ToArray().SelectMany(r => r.gameObject.Descendants(true));
        internal static IEnumerable<MonoBehaviour> Behaviours => s_Behaviours;

        private static readonly Dictionary<Type, int> s_Orders = new Dictionary<Type, int>();

        internal static int OrderOf(Type type)
        {
            if (!s_Orders.TryGetValue(type, out int order))
            {
                order = s_Orders[type] = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            }
            return order;
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                int order = OrderOf(mb.GetType());
                int index = s_Behaviours.FindLastIndex(b => OrderOf(b.GetType()) <= order);
                s_Behaviours.Insert(index + 1, mb);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            if (Deferring)
            {
                s_Pending.Add(go);
                return;
            }
            Wake(go.Descendants(false).ToList());
        }

        internal static void FlushPending()
        {
            List<GameObject> pending = s_Pending.ToList();
            s_Pending.Clear();
            Wake(pending.SelectMany(g => g.Descendants(false)).Distinct().ToList());
        }

        private static void Wake(List<GameObject> objects)
        {
            IEnumerable<MonoBehaviour> behaviours = objects.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList()
                .OrderBy(b => OrderOf(b.GetType()));
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_Destroyed || !b.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (!b.m_Awoken)
                {
                    b.m_Awoken = true;
                    CallMessage(b, "Awake");
                }
                if (b.m_Enabled && !b.m_EnableCalled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
                {
                    b.m_EnableCalled = true;
                    CallMessage(b, "OnEnable");
                }
            }
        }

        internal static void Deactivate(GameObject go) => DisableAll(go.Descendants(true).ToList());

        private static void DisableAll(List<GameObject> objects)
        {
            foreach (MonoBehaviour b in objects.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList())
            {
                Scheduler.Stop(b, null);
                Disable(b);
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                CallMessage(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b))
            {
                return;
            }
            if (b.m_Enabled)
            {
                Activate(b.gameObject);
            }
            else
            {
                Disable(b);
            }
        }

        internal static void ActiveMaybeChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (wasActive && !now)
            {
                Deactivate(go);
            }
            else if (!wasActive && now)
            {
                Activate(go);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        internal static void ProcessDestroys()
        {
            while (true)
            {
                List<KeyValuePair<Object, float>> due = s_Destroys.Where(d => d.Value <= Time.time + 1e-4f).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                s_Destroys.RemoveAll(d => due.Contains(d));
                foreach (KeyValuePair<Object, float> d in due)
                {
                    DestroyNow(d.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> all = go.Descendants(true).ToList();
                DisableAll(all);
                List<MonoBehaviour> behaviours = all.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
                foreach (MonoBehaviour b in behaviours.Where(b => b.m_Awoken))
                {
                    CallMessage(b, "OnDestroy");
                }
                go.m_Transform.Siblings().Remove(go.m_Transform);
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    g.m_Components.ForEach(c => c.m_Destroyed = true);
                }
                behaviours.ForEach(Forget);
            }
            else if (obj is Component component && !(obj is Transform))
            {
                if (component is MonoBehaviour b)
                {
                    Scheduler.Stop(b, null);
                    Disable(b);
                    if (b.m_Awoken)
                    {
                        CallMessage(b, "OnDestroy");
                    }
                    Forget(b);
                }
                component.gameObject.m_Components.Remove(component);
                component.m_Destroyed = true;
            }
            else if (!(obj is Component))
            {
                obj.m_Destroyed = true;
            }
        }

        private static void Forget(MonoBehaviour b)
        {
            s_Behaviours.Remove(b);
            Scheduler.CancelInvoke(b, null);
        }

        // One frame, in the order of DESIGN.md "The player".
        internal static void RunFrame()
        {
            Time.frameCount++;
            // Every frame lasts a fixed 1/60 s of game time whatever the real time, so frame 120
            // reads Time.time 2. Unity measures real elapsed time.
            Time.deltaTime = 1f / 60f;
            Time.time = Time.frameCount / 60f;
            FlushPending();
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Started && b.isActiveAndEnabled)
                {
                    b.m_Started = true;
                    if (CallMessage(b, "Start") is IEnumerator routine)
                    {
                        Scheduler.Start(b, routine);
                    }
                }
            }
            // FixedUpdate runs exactly once per frame here. Unity runs it zero or more times a
            // frame, by its own fixed timestep.
            Stage("FixedUpdate");
            Stage("Update");
            Scheduler.StepCoroutines();
            Scheduler.StepInvokes();
            try
            {
                DG.Tweening.TweenManager.Tick();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            Stage("LateUpdate");
            HoldWhileWorkersRun();
            ProcessDestroys();
            Player.ProcessPendingLoad();
        }

        private static void Stage(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    CallMessage(b, message);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
        {
            if (!s_Methods.TryGetValue((type, name + parameters.Length), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                }
                s_Methods[(type, name + parameters.Length)] = method;
            }
            return method;
        }

        // Calls a message by reflection, as Unity does (private methods too); an exception is logged, not thrown.
        internal static object CallMessage(object target, string name, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), name, args.Select(a => a.GetType()).ToArray());
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
                return null;
            }
        }

        /// <summary>
        /// Frames run without sleeping; while background work (the game's Task.Run, a web request) is busy, a frame lasts
        /// up to the real 1/60 s it stands for, so that work ends after as many frames as it would in a player.
        /// </summary>
        private static void HoldWhileWorkersRun()
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            System.Threading.ThreadPool.GetMaxThreads(out int max, out _);
            while (watch.ElapsedMilliseconds < 17)
            {
                System.Threading.ThreadPool.GetAvailableThreads(out int available, out _);
                if (max - available <= 0 && !UnityEngine.Networking.UnityWebRequest.Busy)
                {
                    return;
                }
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}
