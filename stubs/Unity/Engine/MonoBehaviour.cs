// Stand-in of Unity's MonoBehaviour for this game's console player: coroutines and Invoke timers (messages are called by StandIn.World).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return StandIn.Scheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => StandIn.Scheduler.Stop(this, routine, null);
        public void StopCoroutine(IEnumerator routine) => StandIn.Scheduler.Stop(this, null, routine);
        public void StopAllCoroutines() => StandIn.Scheduler.Stop(this, null, null);

        public void Invoke(string methodName, float time) => StandIn.Scheduler.Invoke(this, methodName, time);
        public void CancelInvoke() => StandIn.Scheduler.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => StandIn.Scheduler.CancelInvoke(this, methodName);
        public bool IsInvoking(string methodName) => StandIn.Scheduler.IsInvoking(this, methodName);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(System.Type type)
        {
            var instance = (ScriptableObject)System.Activator.CreateInstance(type, true);
            StandIn.World.CallMessage(instance, "Awake");
            StandIn.World.CallMessage(instance, "OnEnable");
            return instance;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntil = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f)
                {
                    m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                }
                bool wait = Time.realtimeSinceStartup < m_WaitUntil - 1e-4f;
                if (!wait)
                {
                    m_WaitUntil = -1f;
                }
                return wait;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }
        public float progress { get; protected internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}
