/*
 * Always picks the first definition for the level and marks this GameObject as its spawner; an
 * empty array throws.
 */
using UnityEngine;

namespace Encounters.SpawnLogics
{
    public class EncounterSpawnerFixed : EncounterSpawner
    {
        public override EncounterDefinition SelectEncounterDefinition(int dungeonLevel)
        {
            var encounterDefinition = GetEncounterDefinitions(dungeonLevel)[0];
            encounterDefinition.SetEncounterSpawnerObject(gameObject);
            return encounterDefinition;
        }
    }
}
