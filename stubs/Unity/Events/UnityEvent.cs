// Stand-in of UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T>) for this game's console player.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call wired as the inspector does: target object, method name, optional fixed argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public Object objectArgument;
        public bool boolArgument;
        public bool isBoolArgument;

        internal object Argument => isBoolArgument ? boolArgument : (object)objectArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            object[] args = hasArgument ? new[] { Argument } : eventArgs;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && !hasArgument) { m.Invoke(target, null); return; }
                    if (ps.Length == args.Length && ps.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok))
                    {
                        m.Invoke(target, args);
                        return;
                    }
                }
            }
            throw new MissingMethodException(target.GetType().Name, methodName);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Stand-in helper (not Unity API): wires target.method as the inspector does.</summary>
        public void AddPersistentListener(Object target, string method) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = method });

        /// <summary>Stand-in helper (not Unity API): wires target.method(argument) with a fixed bool or Object argument.</summary>
        public void AddPersistentListener(Object target, string method, object argument)
        {
            var call = new PersistentCall { target = target, methodName = method, hasArgument = true, isBoolArgument = argument is bool };
            if (argument is bool b)
            {
                call.boolArgument = b;
            }
            else
            {
                call.objectArgument = (Object)argument;
            }
            m_PersistentCalls.Add(call);
        }

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke(eventArgs);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);
        /// <summary>
        /// RemoveAllListeners exists only on UnityEvent here, whereas Unity defines it on
        /// UnityEventBase, so UnityEvent&lt;T0&gt; has it too.
        /// </summary>
        public void RemoveAllListeners() => m_Calls.Clear();

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in m_Calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        /// <summary>
        /// Unity also offers RemoveListener on both event classes; here listeners can only be
        /// added.
        /// </summary>
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in m_Calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
