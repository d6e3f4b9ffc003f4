using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Campaigns
{
    /// <summary>
    /// After every scene unload, removes from the assembly's static delegate fields every
    /// subscriber whose target is a Unity object the unload destroyed.
    ///
    /// Reaches the delegate fields by reflection rather than naming each one, so a new
    /// static event is covered without extending a list.
    /// </summary>
    public static class StaticEventSweeper
    {
        /// <summary>
        /// Built on the first sweep and kept for the rest of the run.
        /// </summary>
        static List<FieldInfo> _delegateFields;

        /// <summary>
        /// SubsystemRegistration runs before the first scene loads. Removing before adding keeps a
        /// single handler when this runs again with static state kept, as when domain reload is
        /// off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Register()
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        static void OnSceneUnloaded(Scene scene)
        {
            // A failed sweep must never throw into the scene unload.
            try
            {
                int removed = Sweep(out List<string> swept);
                if (removed > 0)
                    LogReport(scene, removed, swept);
            }
            catch (Exception exception)
            {
                Debug.LogWarning($"STATIC_EVENT_SWEEPER : sweep after unloading {scene.name} failed: {exception.Message}");
            }
        }

        /// <summary>Removes every dead subscriber from every static delegate field; the report names each one.</summary>
        public static int Sweep(out List<string> report)
        {
            report = new List<string>();
            int removed = 0;

            foreach (FieldInfo field in DelegateFields())
            {
                // A field with no subscribers holds null and is skipped.
                if (!(field.GetValue(null) is Delegate value))
                    continue;

                // Delegates are immutable and Remove returns a new one, so the invocation list
                // walked below stays unchanged while live shrinks.
                Delegate live = value;
                foreach (Delegate subscriber in value.GetInvocationList())
                {
                    // Static methods have no target, so they are skipped along with targets that
                    // are not Unity objects.
                    if (!(subscriber.Target is UnityEngine.Object target))
                        continue;

                    // A pure-C# subscriber is never dead - the object is null only when it
                    // is a Unity object that was destroyed.
                    if (target != null)
                        continue;

                    // A subscriber added twice appears twice in the list and is removed on each
                    // pass.
                    live = Delegate.Remove(live, subscriber);
                    removed++;
                    report.Add($"{field.DeclaringType?.Name}.{field.Name} <- {subscriber.Method.DeclaringType?.Name}.{subscriber.Method.Name}");
                }

                // Written back only when something was removed. Removing the last subscriber
                // writes null.
                if (!ReferenceEquals(live, value))
                    field.SetValue(null, live);
            }

            return removed;
        }

        /// <summary>
        /// Every static field declared in this assembly whose type is a delegate, collected once.
        /// </summary>
        static IEnumerable<FieldInfo> DelegateFields()
        {
            if (_delegateFields != null)
                return _delegateFields;

            _delegateFields = new List<FieldInfo>();

            // GetTypes() throws ReflectionTypeLoadException when a type of the assembly failed
            // to load - fall back to the types that did load.
            Type[] types;
            try
            {
                types = typeof(StaticEventSweeper).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                // Types holds null for each type that failed to load.
                types = Array.FindAll(exception.Types, type => type != null);
            }

            foreach (Type type in types)
            {
                // Static fields of an open generic type cannot be read without type arguments.
                if (type.IsGenericTypeDefinition)
                    continue;

                foreach (FieldInfo field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Constant and readonly fields cannot be written back, so they are skipped.
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsLiteral && !field.IsInitOnly)
                        _delegateFields.Add(field);
                }
            }

            return _delegateFields;
        }

        static void LogReport(Scene scene, int removed, List<string> report)
        {
            Debug.Log($"STATIC_EVENT_SWEEPER : {removed} dead subscriber(s) removed after unloading {scene.name}: {string.Join(", ", report)}");
        }
    }
}
