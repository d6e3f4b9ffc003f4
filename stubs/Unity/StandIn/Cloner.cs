// Stand-in of Unity's Instantiate for this game's console player: clones a hierarchy and re-points references inside it.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject || original is Component)
            {
                GameObject source = original is Component c ? c.gameObject : (GameObject)original;
                var map = new Dictionary<Object, Object>();
                GameObject clone = CloneTree(source, map);
                clone.m_Name = source.m_Name + "(Clone)";
                Transform t = clone.m_Transform;
                if (parent == null)
                {
                    t.localPosition = source.m_Transform.position;
                    t.m_LocalRotation = source.m_Transform.rotation;
                }
                if (parent != null)
                {
                    t.m_Parent = parent;
                    parent.m_Children.Add(t);
                    if (worldPositionStays)
                    {
                        t.position = source.m_Transform.position;
                        t.rotation = source.m_Transform.rotation;
                    }
                }
                else
                {
                    World.AddRoot(clone);
                }
                World.Activate(clone);
                return map[original];
            }
            var copy = (Object)Serialized.New(original.GetType());
            Serialized.CopyFields(original, copy, null);
            copy.m_Name = original.m_Name + "(Clone)";
            if (copy is ScriptableObject)
            {
                World.CallMessage(copy, "Awake");
                World.CallMessage(copy, "OnEnable");
            }
            return copy;
        }

        // Builds the clone's objects and components (constructed, so field initializers run), then copies the serialized fields.
        private static GameObject CloneTree(GameObject root, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneObject(root, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                Serialized.CopyFields(pair.Key, pair.Value, map);
            }
            return clone;
        }

        private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(source.m_Name, true)
            {
                m_ActiveSelf = source.m_ActiveSelf,
                layer = source.layer,
                hideFlags = source.hideFlags
            };
            map[source] = go;
            foreach (Component component in source.m_Components.ToArray())
            {
                Component copy = component is Transform ? CloneTransform(component as Transform) : (Component)Serialized.New(component.GetType());
                if (copy is Transform transform)
                {
                    go.m_Transform = transform;
                }
                if (copy is Behaviour behaviour)
                {
                    behaviour.m_Enabled = ((Behaviour)component).m_Enabled;
                }
                map[component] = copy;
                go.AttachComponent(copy);
                pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                Transform childClone = CloneObject(child.gameObject, map, pairs).m_Transform;
                childClone.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childClone);
            }
            return go;
        }

        private static Transform CloneTransform(Transform source)
        {
            Transform copy;
            if (source is RectTransform rect)
            {
                copy = new RectTransform
                {
                    m_AnchorMin = rect.m_AnchorMin,
                    m_AnchorMax = rect.m_AnchorMax,
                    m_AnchoredPosition = rect.m_AnchoredPosition,
                    m_SizeDelta = rect.m_SizeDelta,
                    m_Pivot = rect.m_Pivot
                };
            }
            else
            {
                copy = new Transform();
            }
            copy.m_LocalPosition = source.m_LocalPosition;
            copy.m_LocalRotation = source.m_LocalRotation;
            copy.m_LocalScale = source.m_LocalScale;
            return copy;
        }
    }
}
