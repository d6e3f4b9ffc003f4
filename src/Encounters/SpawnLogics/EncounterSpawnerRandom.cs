/*
 * Walks the level's definitions in order and returns the level-specific definition of the first
 * eligible one, after marking this GameObject as its spawner. It returns null when none is
 * eligible, and the choice is made by order alone.
 */
using UnityEngine;

namespace Encounters.SpawnLogics
{
    public class EncounterSpawnerRandom : EncounterSpawner
    {
        public override EncounterDefinition SelectEncounterDefinition(int dungeonLevel)
        {
            var encounterDefinitions = GetEncounterDefinitions(dungeonLevel);
            foreach (var encounterDefinition in encounterDefinitions)
            {
                if (encounterDefinition.IsEligible(dungeonLevel))
                {
                    encounterDefinition.SetEncounterSpawnerObject(gameObject);
                    return encounterDefinition.GetEncounterDefinition(dungeonLevel);
                }
            }
            return null;
        }
    }
}
