using System.Collections.Generic;
using DamageNumbersPro;
using Enums;
using UnityEngine;

namespace Visual.DamageNumbers
{
    /// <summary>
    /// Spawns floating numbers from its DamageNumber prefab. A spawner given an id is also found
    /// by that id while it is enabled, for numbers that have no spawner of their own.
    /// </summary>
    public class DamageNumberSpawner : MonoBehaviour
    {
        private static readonly Dictionary<DamageNumberSpawnerId, DamageNumberSpawner> Spawners =
            new Dictionary<DamageNumberSpawnerId, DamageNumberSpawner>();

        [SerializeField] private DamageNumberSpawnerId _id;
        [SerializeField] private DamageNumber _damageNumberPrefab;

        /// <summary>The enabled spawner registered with the id, or null.</summary>
        public static DamageNumberSpawner Get(DamageNumberSpawnerId id)
        {
            return Spawners.TryGetValue(id, out DamageNumberSpawner spawner) ? spawner : null;
        }

        private void OnEnable()
        {
            if (_id != DamageNumberSpawnerId.NONE)
            {
                Spawners[_id] = this;
            }
        }

        private void OnDisable()
        {
            if (_id != DamageNumberSpawnerId.NONE && Get(_id) == this)
            {
                Spawners.Remove(_id);
            }
        }

        public void SetDamageNumberPrefab(DamageNumber damageNumberPrefab)
        {
            _damageNumberPrefab = damageNumberPrefab;
        }

        /// <summary>
        /// Spawns the text above the given transform; a following number moves with it.
        /// </summary>
        public DamageNumber SpawnNumber(string text, Transform at, bool follow = true)
        {
            return _damageNumberPrefab.Spawn(at.position + Vector3.up, text, follow ? at : null);
        }
    }
}
