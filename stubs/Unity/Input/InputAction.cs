// Stand-in of the Input System's InputAction and its CallbackContext for this game's console player.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputAction
    {
        public InputAction(string name = null) { this.name = name; }

        public string name { get; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>Stand-in: one press of the action's key (started, performed, canceled), as the `key` command gives it.</summary>
        internal void Press()
        {
            Raise(ref started, InputActionPhase.Started);
            Raise(ref performed, InputActionPhase.Performed);
            Raise(ref canceled, InputActionPhase.Canceled);
        }

        private void Raise(ref Action<CallbackContext> handlers, InputActionPhase p)
        {
            if (handlers == null) return;
            var context = new CallbackContext(this, p);
            foreach (Action<CallbackContext> handler in handlers.GetInvocationList())
            {
                // A handler of a destroyed object is dropped, as it would go with its scene's PlayerInput.
                if (handler.Target is Object o && o == null)
                {
                    handlers -= handler;
                    continue;
                }
                handler(context);
            }
        }

        public struct CallbackContext
        {
            /// <summary>Stand-in constructor (Unity makes these inside the Input System).</summary>
            public CallbackContext(InputAction action, InputActionPhase phase)
            {
                this.action = action;
                this.phase = phase;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
        }
    }
}

namespace StandIn
{
    /// <summary>The player's input actions by name (what a PlayerInput's action map holds); `key NAME` presses one.</summary>
    public static class InputActions
    {
        private static readonly Dictionary<string, UnityEngine.InputSystem.InputAction> s_Actions =
            new Dictionary<string, UnityEngine.InputSystem.InputAction>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The action of that name, made on first use.</summary>
        public static UnityEngine.InputSystem.InputAction Get(string name)
        {
            if (!s_Actions.TryGetValue(name, out var action))
            {
                action = new UnityEngine.InputSystem.InputAction(name);
                s_Actions[name] = action;
            }
            return action;
        }

        internal static bool TryGet(string name, out UnityEngine.InputSystem.InputAction action) => s_Actions.TryGetValue(name, out action);
    }
}
