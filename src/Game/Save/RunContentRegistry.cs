using System.Collections.Generic;
using UnityEngine;

namespace Game.Save
{
    /// <summary>
    /// Maps the prefabs a run snapshot names (buffs, tiles, encounters, entities) to stable keys
    /// and back. Content registers each prefab once under a unique key.
    /// </summary>
    public class RunContentRegistry : MonoBehaviour
    {
        private static readonly Dictionary<string, GameObject> _prefabsByKey = new Dictionary<string, GameObject>();
        private static readonly Dictionary<GameObject, string> _keysByPrefab = new Dictionary<GameObject, string>();

        public static void Register(string key, GameObject prefab)
        {
            _prefabsByKey[key] = prefab;
            _keysByPrefab[prefab] = key;
        }

        public bool TryGetKey(GameObject prefab, out string key)
        {
            return _keysByPrefab.TryGetValue(prefab, out key);
        }

        public bool TryGet(string key, out GameObject prefab)
        {
            return _prefabsByKey.TryGetValue(key, out prefab);
        }
    }
}
