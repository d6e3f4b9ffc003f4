/*
 * Tracks every registered buff behaviour in one list, plus a map from unique tag to the single
 * buff holding that tag. Register and Unregister keep both collections in step. Registering a
 * unique buff whose tag is already mapped removes the earlier holder through its own BuffManager,
 * then maps the newcomer. At game end every registered buff's manager clears its buffs. The
 * queries skip null or expired entries.
 */
using Buffs.BuffBehaviours;
using Events;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Buffs
{
    public class BuffGlobalManager : MonoBehaviour
    {
        private void Awake()
        {
            GameEventDispatcher.OnGameEnd += OnGameEnd;
        }

        private void OnGameEnd(GameEndEvent eventData)
        {
            // Buffs are cleared at the end of a game so they don't remain in future campaigns.

            foreach (var buff in _buffBehaviourList.ToArray())
            {
                // The loop runs over a ToArray copy, so entries leaving the list while buffs are
                // cleared do not break the enumeration.
                buff.BuffManager.ClearAllBuffs();
            }
        }

        /// <summary>
        /// Refreshes the duration visual of every live buff.
        /// </summary>
        public void RefreshDurationVisuals()
        {
            foreach (var buff in _buffBehaviourList.ToArray())
            {
                if (buff != null && !buff.HasExpired())
                    buff.RefreshDurationVisual();
            }
        }

        /// <summary>Every live buff that was created from the given prefab.</summary>
        public List<BuffBehaviour> GetLiveBuffsFrom(BuffBehaviour buffBehaviourPrefab)
        {
            List<BuffBehaviour> liveBuffs = new List<BuffBehaviour>();
            // A null prefab yields an empty list, never null.
            if (buffBehaviourPrefab == null)
                return liveBuffs;

            foreach (var buff in _buffBehaviourList)
            {
                if (buff != null && buff.SourcePrefab == buffBehaviourPrefab && !buff.HasExpired())
                    liveBuffs.Add(buff);
            }
            return liveBuffs;
        }

        public void RegisterBuffBehaviour(BuffBehaviour buffBehaviour)
        {
            Debug.Log("BuffGlobalManager : Registering " + buffBehaviour + " : " + buffBehaviour.DungeonUniqueTag);
            _buffBehaviourList.Add(buffBehaviour);

            if (buffBehaviour.IsUnique())
            {
                Debug.Log("BuffGlobalManager : Registering Unique buff with tag " + buffBehaviour.DungeonUniqueTag);

                if (_uniqueTagMapping.ContainsKey(buffBehaviour.DungeonUniqueTag))
                {
                    Debug.Log("BuffGlobalManager : Unique buff with same tag found");
                    // For example, A holds tag "x" and B registers with "x": A is removed by its
                    // manager before the map is set, leaving "x" mapped to B.
                    _uniqueTagMapping[buffBehaviour.DungeonUniqueTag].BuffManager.RemoveBuff(_uniqueTagMapping[buffBehaviour.DungeonUniqueTag]);
                }

                _uniqueTagMapping[buffBehaviour.DungeonUniqueTag] = buffBehaviour;
            }
        }

        public void UnregisterBuffBehaviour(BuffBehaviour buffBehaviour)
        {
            // An unknown buff is only logged, and neither the list nor the tag map changes.
            if (!_buffBehaviourList.Contains(buffBehaviour))
            {
                Debug.LogError("BuffGlobalManager unregistering non registered BuffBehaviour");
                return;
            }

            _buffBehaviourList.Remove(buffBehaviour);

            if (buffBehaviour.IsUnique())
            {
                if (_uniqueTagMapping.ContainsKey(buffBehaviour.DungeonUniqueTag))
                {
                    _uniqueTagMapping.Remove(buffBehaviour.DungeonUniqueTag);
                    return;
                }
                Debug.LogError("BuffGlobalManager Removing an Unique buff that wasn't mapped");
            }
        }

        private List<BuffBehaviour> _buffBehaviourList = new List<BuffBehaviour>();
        /// <summary>
        /// Holds at most one buff per unique tag, the most recently registered one.
        /// </summary>
        private Dictionary<string, BuffBehaviour> _uniqueTagMapping = new Dictionary<string, BuffBehaviour>();
    }
}
