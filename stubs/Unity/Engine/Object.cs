// Stand-in of Unity's Object for this game's console player: identity, fake null, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        DontSave = 52,
        HideAndDontSave = 61
    }

    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None }

    public readonly struct EntityId : IEquatable<EntityId>
    {
        private readonly int m_Value;
        internal EntityId(int value) { m_Value = value; }
        public bool Equals(EntityId other) => m_Value == other.m_Value;
        public override bool Equals(object obj) => obj is EntityId other && Equals(other);
        public override int GetHashCode() => m_Value;
        public override string ToString() => m_Value.ToString();
        public static bool operator ==(EntityId a, EntityId b) => a.m_Value == b.m_Value;
        public static bool operator !=(EntityId a, EntityId b) => a.m_Value != b.m_Value;
    }

    public class Object
    {
        private static int s_NextId;
        internal readonly int m_InstanceId = ++s_NextId;
        internal string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get => this is Component c ? c.gameObject.m_Name : m_Name;
            set
            {
                if (this is Component c) { c.gameObject.m_Name = value; } else { m_Name = value; }
            }
        }

        public HideFlags hideFlags { get; set; }

        public EntityId GetEntityId() => new EntityId(m_InstanceId);
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && m_Destroyed);
        public override int GetHashCode() => m_InstanceId;

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static T Instantiate<T>(T original) where T : Object => (T)StandIn.Cloner.Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)StandIn.Cloner.Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)StandIn.Cloner.Instantiate(original, parent, worldPositionStays);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                StandIn.World.ScheduleDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (!IsNull(go))
            {
                // A target below the root marks its whole root here, whereas Unity only accepts
                // root GameObjects (or components on them) and logs a warning for any other
                // target.
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude).FirstOrDefault();
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object => FindObjectsByType<T>(findObjectsInactive);

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive) where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in StandIn.World.SceneObjects())
            {
                if (findObjectsInactive == FindObjectsInactive.Include || go.activeInHierarchy)
                {
                    if (go is T asT) { found.Add(asT); }
                    found.AddRange(go.m_Components.OfType<T>());
                }
            }
            return found.ToArray();
        }
    }
}
