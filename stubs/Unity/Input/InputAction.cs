// Stand-in of the Input System's InputAction and its CallbackContext for this game's console player.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public event Action<CallbackContext> started;

        /// <summary>Stand-in: the press of the action's key that the `key` command gives.</summary>
        internal void Press()
        {
            if (started == null) return;
            var context = new CallbackContext(true);
            foreach (Action<CallbackContext> handler in started.GetInvocationList())
            {
                // A handler of a destroyed object is dropped, as it would go with its scene's PlayerInput.
                if (handler.Target is Object o && o == null)
                {
                    started -= handler;
                    continue;
                }
                handler(context);
            }
        }

        public struct CallbackContext
        {
            internal CallbackContext(bool started) { this.started = started; }

            public bool started { get; }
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
                action = new UnityEngine.InputSystem.InputAction();
                s_Actions[name] = action;
            }
            return action;
        }

        internal static bool TryGet(string name, out UnityEngine.InputSystem.InputAction action) => s_Actions.TryGetValue(name, out action);
    }
}
