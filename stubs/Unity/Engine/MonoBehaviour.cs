// Stand-in of Unity's MonoBehaviour for this game's console player: coroutines and Invoke timers (messages are called by StandIn.World).
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines and Invoke timers are handed to StandIn.Scheduler with their behaviour;
    /// ScriptableObject creation sends Awake then OnEnable at once, and each yield instruction
    /// holds only what its wait needs, such as a length in seconds.
    /// </summary>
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

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                StandIn.Scheduler.Stop(this, routine);
            }
        }

        public void Invoke(string methodName, float time) => StandIn.Scheduler.Invoke(this, methodName, time);
        public void CancelInvoke(string methodName) => StandIn.Scheduler.CancelInvoke(this, methodName);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)System.Activator.CreateInstance(typeof(T), true);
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

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    /// <summary>Real time and game time move together here, so it waits as WaitForSeconds does.</summary>
    public sealed class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }
        public float progress { get; protected internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
