using Enums;
using GameEntities;
using Managers;
using UnityEngine;

namespace Encounters
{
    /// <summary>
    /// What a spawner spawns: the encounter controller prefab, the game entity prefab and the amount, with the
    /// dungeon levels and spawn counts it is eligible for. Lives on a prefab, like a card definition.
    /// </summary>
    public class EncounterDefinition : MonoBehaviour
    {
        [SerializeField] private GameObject _encounterControllerPrefab;
        [SerializeField] private GameObject _gameEntityPrefab;
        [SerializeField] private int _amount = 1;
        [SerializeField, Min(1)] private int _minLevel = 1;
        [Tooltip("0 = no upper level.")]
        [SerializeField, Min(0)] private int _maxLevel;
        [Tooltip("Spawns allowed per floor; 0 = no limit.")]
        [SerializeField, Min(0)] private int _maxPerFloor;
        [Tooltip("Spawns allowed per run; 0 = no limit.")]
        [SerializeField, Min(0)] private int _maxPerRun;

        /// <summary>
        /// Set by the spawner that selected this definition, right before the spawn.
        /// </summary>
        private GameObject _encounterSpawnerObject;

        public GameObject EncounterControllerPrefab => _encounterControllerPrefab;
        public GameObject GameEntityPrefab => _gameEntityPrefab;
        public int Amount => _amount;
        public GameObject EncounterSpawnerObject => _encounterSpawnerObject;

        public void SetEncounterSpawnerObject(GameObject encounterSpawnerObject)
        {
            _encounterSpawnerObject = encounterSpawnerObject;
        }

        public bool IsInLevelRange(int dungeonLevel)
        {
            return dungeonLevel >= _minLevel && (_maxLevel <= 0 || dungeonLevel <= _maxLevel);
        }

        /// <summary>
        /// In the level range, and under its floor and run spawn limits in the run's spawn ledger.
        /// </summary>
        public bool IsEligible(int dungeonLevel)
        {
            if (!IsInLevelRange(dungeonLevel))
            {
                return false;
            }

            EncounterSpawnLedger ledger = GlobalManager.GameContext.EncounterSpawnLedger;
            GameEntityId id = _gameEntityPrefab.GetComponent<GameEntity>().ID;
            return (_maxPerFloor <= 0 || ledger.GetFloorCount(id) < _maxPerFloor)
                && (_maxPerRun <= 0 || ledger.GetRunCount(id) < _maxPerRun);
        }

        /// <summary>
        /// The definition to spawn at this level.
        /// </summary>
        public EncounterDefinition GetEncounterDefinition(int dungeonLevel)
        {
            return this;
        }

        /// <summary>
        /// A throwaway definition for a spawn decided at run time (a planted sprout, a successive encounter).
        /// </summary>
        public static EncounterDefinition CreateTransient(string name, GameObject encounterControllerPrefab, GameObject gameEntityPrefab, GameObject encounterSpawnerObject, int amount)
        {
            GameObject holder = new GameObject(name);
            holder.SetActive(false);
            EncounterDefinition definition = holder.AddComponent<EncounterDefinition>();
            definition._encounterControllerPrefab = encounterControllerPrefab;
            definition._gameEntityPrefab = gameEntityPrefab;
            definition._amount = amount;
            definition._encounterSpawnerObject = encounterSpawnerObject;
            return definition;
        }
    }
}
