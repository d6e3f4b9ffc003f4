using System.Linq;
using UnityEngine;
using Managers;

namespace Encounters
{
    /// <summary>
    /// Base class shared by all encounter spawner implementations.
    /// Exposes a pluggable encounter-definition selection strategy and the static factory
    /// used to spawn the runtime EncounterController from the chosen definition.
    /// </summary>
    public abstract class EncounterSpawner : MonoBehaviour
    {
        /// <summary>
        /// When this is null, definitions come from the current game setup's default pack.
        /// </summary>
        [SerializeField] protected EncounterDefinitionPack _encounterDefinitionPack;

        /// <summary>
        /// This may return null; the random spawner does when nothing is eligible.
        /// </summary>
        public abstract EncounterDefinition SelectEncounterDefinition(int dungeonLevel);

        public static EncounterController SpawnEncounter(EncounterDefinition encounterDefinition)
        {
            return SpawnEncounter(encounterDefinition, encounterDefinition.EncounterSpawnerObject.transform);
        }

        public static EncounterController SpawnEncounter(EncounterDefinition encounterDefinition, Transform transform)
        {
            // The spawn is parented under the given transform. First() throws if the
            // prefab root has no EncounterController.
            var controller = GameObject.Instantiate(encounterDefinition.EncounterControllerPrefab,
                transform).GetComponents<EncounterController>().First();
            controller.Initialize(encounterDefinition);
            return controller;
        }

        protected EncounterDefinition[] GetEncounterDefinitions(int dungeonLevel)
        {
            if (_encounterDefinitionPack == null)
            {
                return GlobalManager.GameManager.CurrentGameSetupData.DefaultEncounterDefinition.GetEncounterDefinitions(dungeonLevel);
            }
            return _encounterDefinitionPack.GetEncounterDefinitions(dungeonLevel);
        }
    }
}
